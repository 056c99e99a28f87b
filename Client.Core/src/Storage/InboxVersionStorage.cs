/*
 * Stores one inbox app version's tasks in three places under its storage sector. A cached metadata
 * item lists the tasks and the binaries each one references. A task-data sector holds each task's
 * value under its safe storage key, and a binaries sector serves as the treasure vault. Writers
 * update the metadata before combing the vault, because RemoveUnusedTreasures keeps the binaries
 * named by the current metadata together with those the caller passes in.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public class InboxVersionStorage
{
    public InboxVersionStorage(IPersistentStorage storage)
    {
        _storage = storage;
        _metadataStorage = new CachedItemStorage<InboxMetadata>(storage, StorageKey, InboxMetadataJsonContext.Default.InboxMetadata);
    }

    public ValueTask<IMaybe<InboxMetadata>> ReadInboxMetadata()
    {
        return _metadataStorage.Read();
    }

    public async ValueTask ClearMetadata(IReadOnlySet<TreasureId> binariesInUse)
    {
        // Metadata is deleted first, so the combing that follows finds no stored tasks and keeps
        // only the caller's binaries.
        await _metadataStorage.DeleteItem();
        await _storage.DeleteSubsector(TaskDataStorageKey);
        await RemoveUnusedTreasures(binariesInUse);
    }

    public async ValueTask OverwriteTasks(DateTimeOffset latestRefresh, IReadOnlyList<Inbox.InboxTask> tasks, ITreasurer treasurer,
        IReadOnlySet<TreasureId> binariesInUse)
    {
        // Each task's value is scanned for binaries concurrently; WhenAll keeps input order, so
        // daos lines up with tasks.
        var daos = await Task.WhenAll(tasks.Select(ConvertToDao));
        var metadata = new InboxMetadata(latestRefresh, daos);
        await _metadataStorage.Write(metadata);
        
        // Write task data to storage
        await _storage.DeleteSubsector(TaskDataStorageKey);
        var taskDataStorage = _storage.Subsector(TaskDataStorageKey);
        foreach (var task in tasks)
            await ElbeRix.Flow.Engine.Values.ValueStore.StoreValue(task.Metadata.Key.ToSafeStorageKey(), task.Value, taskDataStorage, treasurer);

        // Runs after the new metadata is written, so the new tasks' binaries count as in use and
        // only unreferenced ones are combed out.
        await RemoveUnusedTreasures(binariesInUse);
    }
    
    public async ValueTask<IMaybe<Engine.Scripting2.Runtime.Value>> ReadTaskData(string key, ITreasurer treasurer)
    {
        var taskDataStorage = _storage.Subsector(TaskDataStorageKey);

        var safeKey = key.ToSafeStorageKey();
        // A missing entry yields None instead of reaching ReadValue.
        if (!await taskDataStorage.ContainsEntry(safeKey))
            return new None<Engine.Scripting2.Runtime.Value>();

        var value = await ElbeRix.Flow.Engine.Values.ValueStore.ReadValue(safeKey, taskDataStorage, treasurer);
        return new Some<Engine.Scripting2.Runtime.Value>(value);
    }

    public async ValueTask<IInboxTreasurer> CreateInboxTaskDataTreasurer(Network.ITreasureDownloadService treasureDownloadService)
    {
        // The vault sits on the same binaries sector that RemoveUnusedTreasures combs, so binaries
        // stored through this treasurer are subject to that combing.
        var vault = await TreasureVault.CreateVault(_storage.Subsector(TreasureVaultStorageKey));
        return new InboxTreasurer(treasureDownloadService, vault);
    }

    public async Task RemoveUnusedTreasures(IEnumerable<TreasureId> binariesInUse)
    {
        var vault = await GetTreasureVault();
        var binaryRefsInUse = (await _metadataStorage.Read())
            .Select(static x => x.Tasks)
            .Otherwise([]);
        await vault.Comb(binariesInUse.Union(binaryRefsInUse.SelectMany(static x => x.ReferencedBinaries)));
    }

    private ValueTask<ITreasureVault> GetTreasureVault() => TreasureVault.CreateVault(_storage.Subsector(TreasureVaultStorageKey));

    private static async Task<InboxTaskMetadataDao> ConvertToDao(Inbox.InboxTask task)
    {
        var key = task.Metadata.Key;
        var title = task.Metadata.Title;
        var description = task.Metadata.Description;
        var isPriority = task.Metadata.IsPriority;
        var dueDate = task.Metadata.PlannedDate;
        // Collected into a hash set, so a binary referenced several times in one value is recorded
        // once.
        var referencedTreasures = await task.Value.FindBinaries().Select(x => x.Identity).ToHashSetAsync();
        return new InboxTaskMetadataDao(key, title, description, isPriority, dueDate, referencedTreasures);
    }

    private readonly IPersistentStorage _storage;
    private readonly CachedItemStorage<InboxMetadata> _metadataStorage;

    private const string StorageKey = "inbox.metadata";
    private const string TaskDataStorageKey = "taskData";
    private const string TreasureVaultStorageKey = "binaries";
}
