/*
 * Contract for running queued executions until cancelled, exposing the root and queued execution
 * ids currently running and an event when they change.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IQueuedExecutionRunner
{
    IMaybe<(ExecutionId rootExecutionId, QueuedExecutionId queuedExecutionId)> CurrentlyRunningExecution { get; }
    event EventHandler<QueuedExecutionUpdate>? RunningExecutionChanged;
    Task Run(CancellationToken cancellationToken);
}
