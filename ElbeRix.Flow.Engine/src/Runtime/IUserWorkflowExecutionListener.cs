/*
 * Callbacks from a user execution as it enters and leaves step passes, and when queued machine
 * runs are asked for in a given mode.
 */
using ElbeRix.Flow.Engine.Runtime.Step;

namespace ElbeRix.Flow.Engine.Runtime;

public interface IUserWorkflowExecutionListener
{
    void OnEnteredStep(WorkflowStepInstance stepInstance);
    void OnExitedStep(WorkflowStepInstance stepInstance);
    Task OnQueuedExecutions(IEnumerable<QueuedExecutionEntryPoint> entryPoints, ExecutionMode mode);
}
