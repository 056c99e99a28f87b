using Client.Glossary;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// Runs another workflow (an embedded one, or another app's) to its end without user steps. Its start
/// variables are the members of the <see cref="Arguments"/> record; its end result goes to <see cref="Variable"/>.
/// </summary>
public sealed class SubWorkflowStep : WorkflowStep
{
    public AppId AppId { get; init; }
    public AppVersion? AppVersion { get; init; }
    public string Arguments { get; init; } = "{}";
    public string? Variable { get; init; }
}
