namespace ElbeRix.Flow.Engine.Model.Instructions;

/// <summary>
/// Fails the run with the <see cref="Message"/> template when the FlowScript <see cref="Condition"/> is false.
/// </summary>
public sealed class Assertion : WorkflowStep
{
    public string Condition { get; init; } = "";
    public string Message { get; init; } = "";
}
