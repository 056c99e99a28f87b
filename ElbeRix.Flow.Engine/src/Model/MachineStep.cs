using Client.Glossary;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// Calls a connector task with the values of its argument expressions; each result becomes the variable
/// of its name.
/// </summary>
public sealed class MachineStep : WorkflowStep
{
    public ConnectorId? ConnectorId { get; init; }
    public ConnectorTaskId TaskId { get; init; }
    public IReadOnlyList<ModuleId> Modules { get; init; } = [];
    public IReadOnlyDictionary<string, string> Arguments { get; init; } = new Dictionary<string, string>();
}
