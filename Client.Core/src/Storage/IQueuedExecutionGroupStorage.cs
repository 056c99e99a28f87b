/*
 * Persists a queued execution group's state and its queued executions. Each execution's
 * environment of values is stored and loaded through a treasurer by queued execution id.
 */
using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public interface IQueuedExecutionGroupStorage
{
    Task<IMaybe<QueuedExecutionGroupEntity>> ReadGroupState();
    Task AddOrUpdateGroupState(QueuedExecutionGroupEntity state);
    Task AddOrUpdateQueuedExecution(QueuedExecutionEntity newQueuedExecutionEntity);
    Task<IMaybe<IEnvironment<Value>>> GetQueuedExecutionData(QueuedExecutionId id, ITreasurer treasurer);
    Task AddQueuedExecutionData(QueuedExecutionId id, IEnvironment<Value> environment, ITreasurer treasurer);
    /// <summary>
    /// Deleting environment data needs no treasurer, unlike reading or adding it.
    /// </summary>
    Task DeleteQueuedExecutionData(QueuedExecutionId id);
}
