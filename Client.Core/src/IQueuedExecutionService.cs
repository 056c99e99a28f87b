/*
 * Service over queued executions: lists every group, looks one up by execution id as an IMaybe
 * result, retries or skips a single queued execution, and raises events when an execution or a
 * group changes.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IQueuedExecutionService
{
    event EventHandler<QueuedExecution>? QueuedExecutionChanged;
    event EventHandler<QueuedExecutionGroup>? QueuedExecutionGroupChanged;
    Task RetryQueuedExecution(QueuedExecutionId queuedExecutionId, ExecutionId executionId);
    Task SkipQueuedExecution(QueuedExecutionId queuedExecutionId, ExecutionId executionId);
    IAsyncEnumerable<QueuedExecutionGroup> GetAllQueuedExecutionGroups();
    Task<IMaybe<QueuedExecutionGroup>> GetQueuedExecutionGroup(ExecutionId executionId);
}
