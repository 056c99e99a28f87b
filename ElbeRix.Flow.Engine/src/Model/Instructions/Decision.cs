using Client.Glossary;

namespace ElbeRix.Flow.Engine.Model.Instructions;

/// <summary>
/// Goes on to <see cref="WorkflowStep.Next"/> when the FlowScript <see cref="Condition"/> is true, else to
/// <see cref="Otherwise"/>.
/// </summary>
public sealed class Decision : WorkflowStep
{
    public string Condition { get; init; } = "";
    public StepId? Otherwise { get; init; }
}
