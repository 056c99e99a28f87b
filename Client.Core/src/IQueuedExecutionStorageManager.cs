/*
 * Persistence contract for queued executions: creates one from a job, start step, optional
 * resolved name, creation time and value environment; updates its status with an optional failure;
 * reads a stored environment back through a treasurer; and queries groups, whether any exist, the
 * treasures each execution references and the referenced preload resource ids.
 */
using Client.Core.Execution;
using Client.Core.Failures;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IQueuedExecutionStorageManager
{
    Task<QueuedExecutionId> CreateQueuedExecution(Job job, StepId startStepId, string? resolvedName, DateTimeOffset createdAt, IEnvironment<Value> values);
    Task<QueuedExecution> UpdateQueuedExecutionStatus(ExecutionId executionId, QueuedExecutionId queuedExecutionId, QueuedExecutionStatus newStatus, OperationFailure? failure = null);
    Task<IReadOnlyDictionary<ExecutionId, IReadOnlySet<TreasureId>>> GetAllExecutionIdsWithReferencedTreasures();
    Task<IMaybe<IEnvironment<Value>>> GetEnvironment(ExecutionId executionId, QueuedExecutionId queuedExecutionId, ITreasurer treasurer);
    IAsyncEnumerable<PreloadResourceId> GetAllReferencedPreloadResourceIds();
    IAsyncEnumerable<QueuedExecutionGroup> GetAllQueuedExecutionGroups();
    Task<IMaybe<QueuedExecutionGroup>> GetQueuedExecutionGroup(ExecutionId executionId);
    Task<bool> HasQueuedExecutionGroups();
}
