using ElbeRix.Flow.Engine.Runtime.Step;

namespace Client.Core.Execution;

/// <summary>
/// Receives the step events of a job's user workflow.
/// </summary>
public interface IJobListener
{
    void OnEnteredStep(WorkflowStepInstance stepInstance);
    void OnExitedStep(WorkflowStepInstance stepInstance);
    void OnBacktrack(IEnumerable<WorkflowStepInstance> stepInstances);
}
