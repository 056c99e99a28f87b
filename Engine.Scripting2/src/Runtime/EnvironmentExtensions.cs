namespace Engine.Scripting2.Runtime;

public static class EnvironmentExtensions
{
    /// <summary>
    /// Every variable with its value, e.g. to store the environment as one record.
    /// </summary>
    public static IReadOnlyDictionary<string, Value> GetValuesFromEnvironment(this IEnvironment<Value> environment) => environment.ToDictionary();
}
