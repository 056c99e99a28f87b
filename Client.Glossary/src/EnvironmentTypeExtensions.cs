/*
 * Maps each known EnvironmentType to a name: Unknown keeps its capital, the others are lowercase,
 * and any other value throws ArgumentOutOfRangeException.
 */
namespace Client.Glossary;

public static class EnvironmentTypeExtensions
{
    public static string GetName(this EnvironmentType environmentType) => environmentType switch
    {
        EnvironmentType.Unknown => "Unknown",
        EnvironmentType.Dev => "dev",
        EnvironmentType.Test => "test",
        EnvironmentType.Prod => "prod",
        _ => throw new ArgumentOutOfRangeException(nameof(environmentType), environmentType, null)
    };
}
