/*
 * Keeps the list of running inbox tasks in one persisted metadata entry, accessed through a cached
 * item storage. Reads return empty results when nothing is stored yet. Adds and removes both go
 * through one update helper, which builds a new task list from the previous state and hands it
 * back as the result.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public class RunningTaskStorage
{
    private readonly CachedItemStorage<InboxRunningTasksMetadata> _taskStorage;

    public RunningTaskStorage(IPersistentStorage storage)
    {
        _taskStorage = new CachedItemStorage<InboxRunningTasksMetadata>(storage, "runningTasks.metadata", InboxRunningTasksMetadataJsonContext.Default.InboxRunningTasksMetadata);
    }

    public async ValueTask<IReadOnlyList<RunningInboxTaskMetadataDao>> ReadRunningTasks()
    {
        IMaybe<InboxRunningTasksMetadata> state = await _taskStorage.Read();
        // Missing metadata yields an empty list rather than an error.
        return state.Select(x => x.RunningTasks).Otherwise([]);
    }

    public async ValueTask<IReadOnlySet<TreasureId>> GetAllUsedBinaries()
    {
        // Flattens the referenced binaries of every running task into one set, so a binary shared
        // by several tasks appears once.
        IMaybe<HashSet<TreasureId>> state = (await _taskStorage.Read()).Select(m => m.RunningTasks
            .SelectMany(t => t.Task.ReferencedBinaries)
            .ToHashSet());
        return state.Otherwise(new HashSet<TreasureId>());
    }

    public async Task AddRunningTask(AppVersion appVersion, InboxTaskMetadataDao task, ExecutionId executionId)
    {
        await UpdateStates(oldStateMaybe =>
        {
            var newTask = new RunningInboxTaskMetadataDao(appVersion, executionId, task);
            // With no stored state the new task starts a fresh list. Nothing checks for
            // duplicates, so adding the same task twice keeps both entries.
            IEnumerable<RunningInboxTaskMetadataDao> oldRunning = oldStateMaybe.Otherwise(new InboxRunningTasksMetadata([])).RunningTasks;
            return new InboxRunningTasksMetadata(oldRunning.Concat([newTask]).ToList());
        });
    }

    public async Task RemoveRunningTask(string key)
    {
        await UpdateStates(oldStateMaybe =>
        {
            // With nothing stored there is nothing to remove, so an empty list is written.
            if (!oldStateMaybe.TryGetValue(out InboxRunningTasksMetadata? state)) return new InboxRunningTasksMetadata([]);
            IEnumerable<RunningInboxTaskMetadataDao> oldRunning = state.RunningTasks;
            // Drops every task whose key equals the given key, including duplicates.
            return new InboxRunningTasksMetadata(oldRunning.ExceptBy([key], x => x.Task.Key).ToList());
        });
    }

    private async Task UpdateStates(Func<IMaybe<InboxRunningTasksMetadata>, InboxRunningTasksMetadata> storageUpdater)
    {
        // The updater's list is always wrapped as a success, so these updates never produce a
        // failure result.
        await _taskStorage.Update(oldStateMaybe => Result<InboxRunningTasksMetadata, Unit>.Success(storageUpdater(oldStateMaybe)));
    }
}
