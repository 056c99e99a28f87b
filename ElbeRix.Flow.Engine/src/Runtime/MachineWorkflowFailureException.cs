namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// A machine run that failed; inside the engine it carries any step's failure to the run.
/// </summary>
public sealed class MachineWorkflowFailureException(WorkflowFailure failure) : Exception($"{failure.StepName}: {failure.DisplayText}")
{
    public WorkflowFailure Failure => failure;
}
