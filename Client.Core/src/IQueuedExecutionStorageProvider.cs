/*
 * Hands out the group storage of one execution id or a map of every execution id to its group
 * storage, and clears one execution's group sector.
 */
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core;

public interface IQueuedExecutionStorageProvider
{
    IQueuedExecutionGroupStorage GetGroupStorage(ExecutionId executionId);
    ValueTask<IReadOnlyDictionary<ExecutionId, QueuedExecutionGroupStorage>> GetAllExecutionIdsToGroupStorages();
    Task ClearGroupSector(ExecutionId executionId);
}
