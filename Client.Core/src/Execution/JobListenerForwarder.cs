/*
 * Forwards step events to a job listener that may be absent, and hands queued-execution notices to
 * the owning job. The step callbacks depend on a listener being present. Queued executions go to
 * the job whether or not a listener exists.
 */
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Step;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

/// <summary>
/// User-facing listener that forwards step events to an <see cref="IJobListener"/>.
/// </summary>
public class JobListenerForwarder : IUserWorkflowExecutionListener
{
    private readonly IMaybe<IJobListener> _listener;
    private readonly Job _job;

    public JobListenerForwarder(IMaybe<IJobListener> listener, Job job)
    {
        _listener = listener;
        _job = job;
    }

    public void OnEnteredStep(WorkflowStepInstance stepInstance) =>
        _listener.IfSome(l => l.OnEnteredStep(stepInstance));

    public void OnExitedStep(WorkflowStepInstance stepInstance) =>
        _listener.IfSome(l => l.OnExitedStep(stepInstance));

    public void OnBacktrack(IEnumerable<WorkflowStepInstance> stepInstances) =>
        _listener.IfSome(l => l.OnBacktrack(stepInstances));

    /// <summary>
    /// Unlike the step callbacks, this returns the job's task, so the caller can await the job's
    /// handling of the queued entry points.
    /// </summary>
    public Task OnQueuedExecutions(IEnumerable<QueuedExecutionEntryPoint> entryPoints, ExecutionMode mode) =>
        _job.OnQueuedExecutions(entryPoints, mode);
}
