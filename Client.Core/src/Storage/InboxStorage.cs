/*
 * Persists inbox tasks and the tasks currently running from an inbox, split by environment and
 * app. Each public method resolves a cached InboxVersionStorage for an app id and version, or a
 * RunningTaskStorage for an app id alone. Both live under a sector path of installation,
 * organization, environment and user, taken from the current environment key. Task lists and
 * binaries are kept per app version, while running tasks are kept per app id with their version
 * recorded. Writes and clears therefore first gather the binaries that running tasks reference and
 * pass them down, so the vault combing keeps them.
 */
using System.Collections.Concurrent;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public class InboxStorage(IPersistentStorage storage, IEnvironmentKeyProvider environmentKeyProvider, Network.ITreasureDownloadService treasureDownloadService) : IInboxStorage
{
    public async ValueTask<IMaybe<DateTimeOffset>> GetLatestRefreshed(AppVersionReference inboxAppReference)
    {
        return (await GetOrCreateInboxVersionStorage(inboxAppReference).ReadInboxMetadata()).Select(static x => x.LatestRefresh);
    }

    public async ValueTask<IMaybe<IReadOnlyList<Inbox.InboxTaskMetadata>>> GetTasks(AppVersionReference inboxAppReference)
    {
        var maybeMetadata = await GetOrCreateInboxVersionStorage(inboxAppReference).ReadInboxMetadata();
        // Returns None when no metadata has been written for this version; otherwise every stored
        // DAO is mapped to the domain type.
        return maybeMetadata.Select(static x => x.Tasks.Select(Convert).ToList());
    }

    public async ValueTask<IReadOnlyList<Inbox.RunningInboxTask>> GetRunningTasks(AppId inboxId)
    {
        return (await GetOrCreateRunningTaskStorage(inboxId).ReadRunningTasks()).Select(Convert).ToList();
    }

    public async ValueTask<bool> HasRunningTask(AppVersionReference inboxAppReference)
    {
        // Running tasks are stored per app id, so the version is matched here by filtering on
        // AppVersion.
        return (await GetOrCreateRunningTaskStorage(inboxAppReference.AppId).ReadRunningTasks())
            .Any(x => x.AppVersion == inboxAppReference.AppVersion);
    }

    public ValueTask<IMaybe<Value>> GetTaskData(AppVersionReference inboxAppReference, string key, ITreasurer treasurer)
    {
        return GetOrCreateInboxVersionStorage(inboxAppReference).ReadTaskData(key, treasurer);
    }

    public async ValueTask WriteTasks(AppVersionReference inboxAppReference, DateTimeOffset latestRefresh, IReadOnlyList<Inbox.InboxTask> tasks, IInboxTreasurer treasurer)
    {
        // Running tasks are read first so that binaries they still reference count as in use when
        // the new task list replaces the old one and the vault is combed.
        var binariesInUse = await GetOrCreateRunningTaskStorage(inboxAppReference.AppId).GetAllUsedBinaries();
        await GetOrCreateInboxVersionStorage(inboxAppReference).OverwriteTasks(latestRefresh, tasks, treasurer, binariesInUse);
    }

    public async ValueTask AddRunningTask(AppVersionReference inboxAppReference, Inbox.InboxTaskMetadata task, ExecutionId executionId)
    {
        // The task is looked up by key in the stored metadata, and the stored DAO is recorded
        // rather than the passed-in task, because only the DAO carries ReferencedBinaries, which
        // later decide which binaries stay in the vault. Missing metadata and an unknown key both
        // end in the ArgumentException.
        var taskDao = (await GetOrCreateInboxVersionStorage(inboxAppReference).ReadInboxMetadata())
            .Bind(x => x.Tasks.FirstOrNone(t => t.Key == task.Key))
            .TryGetValue(out var foundTask);
        if (!taskDao)
            throw new ArgumentException("Given task does not exist");

        await GetOrCreateRunningTaskStorage(inboxAppReference.AppId)
            .AddRunningTask(inboxAppReference.AppVersion, foundTask, executionId);
    }

    public ValueTask<IInboxTreasurer> CreateInboxTaskTreasurer(AppVersionReference inboxAppReference)
    {
        return GetOrCreateInboxVersionStorage(inboxAppReference).CreateInboxTaskDataTreasurer(treasureDownloadService);
    }

    public async ValueTask Clear()
    {
        _cachedInboxVersionStorages.ForceClear();
        _cachedRunningTaskStorages.ForceClear();
        // Caches for every environment are dropped, but GetEnvironmentSpecificStorage with no key
        // resolves the current environment, so only that environment's stored data is deleted.
        await GetEnvironmentSpecificStorage().DeleteAll();
    }

    public async ValueTask ClearForVersion(AppVersionReference inboxAppReference)
    {
        var inboxVersionStorage = GetOrCreateInboxVersionStorage(inboxAppReference);
        var runningTaskStorage = GetOrCreateRunningTaskStorage(inboxAppReference.AppId);
        // Binaries of running tasks from any version of this app are passed on, so clearing one
        // version's tasks keeps what those running tasks still need.
        var binariesInUse = await runningTaskStorage.GetAllUsedBinaries();

        await inboxVersionStorage.ClearMetadata(binariesInUse);       
    }

    public async ValueTask RemoveRunningTask(AppId inboxAppId, ExecutionId executionId)
    {
        var runningStorage = GetOrCreateRunningTaskStorage(inboxAppId);

        var runningTasks = await runningStorage.ReadRunningTasks();
        var taskToRemove = runningTasks.FirstOrDefault(x => x.ExecutionId == executionId);
        // An unknown execution id is ignored rather than treated as an error.
        if (taskToRemove == null)
            return;

        await runningStorage.RemoveRunningTask(taskToRemove.Task.Key);

        // The vault to comb belongs to the version the removed task was started from, which may
        // differ from the version now in use.
        var inboxVersionStorage = GetOrCreateInboxVersionStorage(new AppVersionReference(inboxAppId, taskToRemove.AppVersion));
        // Built from the list read before removal, leaving out every entry with the removed task's
        // key. Example: if running task A references binaries x and y and task B references y,
        // removing A leaves {y}. RemoveUnusedTreasures then adds the binaries of the stored task
        // list before combing, so x is kept only if a stored task still references it.
        var binariesInUse = runningTasks
            .Where(x => x.Task.Key != taskToRemove.Task.Key)
            .SelectMany(x => x.Task.ReferencedBinaries)
            .Distinct();
        await inboxVersionStorage.RemoveUnusedTreasures(binariesInUse);
    }

    /// <summary>
    /// Gets the current environment's dictionary, creating it on first use, and then the
    /// per-version entry. A new storage is placed under the environment sector, then the app id,
    /// then the version, each as a short GUID. Later calls for the same environment and reference
    /// get the same instance, along with its cached metadata.
    /// </summary>
    private InboxVersionStorage GetOrCreateInboxVersionStorage(AppVersionReference inboxAppReference)
    {
        var currentEnvironment = environmentKeyProvider.GetCurrentEnvironmentKey();

        var apps = _cachedInboxVersionStorages.Get(currentEnvironment, static _ => new Dictionary<AppVersionReference, InboxVersionStorage>());
        if (apps.TryGetValue(inboxAppReference, out var appStorage))
            return appStorage;

        var newEnvironment = new InboxVersionStorage(
            GetEnvironmentSpecificStorage(currentEnvironment)
            .Subsector(inboxAppReference.AppId.Value.ToShortGuid())
            .Subsector(inboxAppReference.AppVersion.Value.ToShortGuid()));
        apps.Add(inboxAppReference, newEnvironment);
        return newEnvironment;
    }

    private RunningTaskStorage GetOrCreateRunningTaskStorage(AppId inboxAppId)
    {
        // Uses the same caching as the version storage, but keyed by app id only, so all versions
        // of an app share one running-task store.
        var currentEnvironment = environmentKeyProvider.GetCurrentEnvironmentKey();

        var apps = _cachedRunningTaskStorages.Get(currentEnvironment, static _ => new Dictionary<AppId, RunningTaskStorage>());
        if (apps.TryGetValue(inboxAppId, out var appStorage))
            return appStorage;

        var newEnvironment = new RunningTaskStorage(
            GetEnvironmentSpecificStorage(currentEnvironment).Subsector(inboxAppId.Value.ToShortGuid()));
        apps.Add(inboxAppId, newEnvironment);
        return newEnvironment;
    }

    private IPersistentStorage GetEnvironmentSpecificStorage(UniqueEnvironmentKey? key = null)
    {
        // Callers that pass a key avoid a second lookup of the current environment; with no key,
        // the current one is used.
        var environment = key ?? environmentKeyProvider.GetCurrentEnvironmentKey();

        return storage
            .Subsector(environment.Installation.ToString())
            .Subsector(environment.Organization.Value.ToShortGuid())
            .Subsector(environment.Environment.Value.ToShortGuid())
            .Subsector(environment.User.ToShortGuid());
    }

    private static Inbox.InboxTaskMetadata Convert(InboxTaskMetadataDao dao)
    {
        // Stored tasks pass false as the last constructor argument; the running-task conversion
        // below passes true.
        return new Inbox.InboxTaskMetadata(dao.Key, dao.PlannedDate, dao.Title, dao.Description, dao.IsPriority, false);
    }

    private static Inbox.RunningInboxTask Convert(RunningInboxTaskMetadataDao dao)
    {
        return new Inbox.RunningInboxTask(new Inbox.InboxTaskMetadata(dao.Task.Key, dao.Task.PlannedDate,
            dao.Task.Title, dao.Task.Description, dao.Task.IsPriority, true), dao.ExecutionId);
    }

    private readonly ReuseProxy<UniqueEnvironmentKey, Dictionary<AppVersionReference, InboxVersionStorage>> _cachedInboxVersionStorages = new(false);
    private readonly ReuseProxy<UniqueEnvironmentKey, Dictionary<AppId, RunningTaskStorage>> _cachedRunningTaskStorages = new(false);
}
