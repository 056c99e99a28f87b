/*
 * Reports whether queued executions are syncing and is connected to a scheduler.
 */
namespace Client.Core;

public interface IQueuedExecutionSyncState
{
    bool IsSyncing { get; }
    void Connect(IQueuedExecutionScheduler scheduler);
}
