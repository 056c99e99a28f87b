/*
 * Deployment environments, with Unknown set to -1, below the zero-based defined values.
 */
namespace Client.Glossary;

public enum EnvironmentType
{
    Unknown = -1,
    Dev = 0,
    Test = 1,
    Prod = 2
}
