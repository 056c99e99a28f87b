using Client.Core;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// The queued work of the environment, one group per execution, under a heading per day (the
/// newest first).
/// </summary>
public class SyncWorkViewBridge(IClientStateContainer clientStateContainer, IQueuedExecutionService queuedExecutionService)
{
    public async Task<List<IEither<SyncWorkCategory, SyncWorkGroupInfo>>> GetSyncWork()
    {
        var groups = await queuedExecutionService.GetAllQueuedExecutionGroups().Select(ToGroupInfo).ToListAsync();
        return groups
            .OrderByDescending(group => group.CreatedAt)
            .GroupBy(group => group.CreatedAt.Date)
            .SelectMany(day => day.Select(group => (IEither<SyncWorkCategory, SyncWorkGroupInfo>)new Either<SyncWorkCategory, SyncWorkGroupInfo>(group))
                .Prepend(new Either<SyncWorkCategory, SyncWorkGroupInfo>(new SyncWorkCategory(day.First().CreatedAt))))
            .ToList();
    }

    /// <summary>
    /// Tells of every change of a group (an item synced, failed, retried or skipped).
    /// </summary>
    public void SubscribeGroupChanges(Action<SyncWorkGroupInfo> changed) =>
        queuedExecutionService.QueuedExecutionGroupChanged += (_, group) => changed(ToGroupInfo(group));

    private SyncWorkGroupInfo ToGroupInfo(QueuedExecutionGroup group)
    {
        var finished = group.QueuedExecutions.Count(item => SyncWorkStatuses.IsFinished(item.Status));
        return new SyncWorkGroupInfo(
            group.ExecutionId,
            SyncWorkStatuses.TitleOf(clientStateContainer, group),
            SyncWorkStatuses.OfGroup(group),
            group.QueuedExecutions.Select(item => item.QueuedAt).DefaultIfEmpty(DateTimeOffset.MinValue).Min(),
            $"{finished}/{group.QueuedExecutions.Count}");
    }
}

/// <summary>
/// How far queued work reached the server, as the sync work screens show it.
/// </summary>
internal static class SyncWorkStatuses
{
    public static bool IsFinished(QueuedExecutionStatus status) => status is QueuedExecutionStatus.Completed or QueuedExecutionStatus.Skipped;

    public static SyncStatus OfItem(QueuedExecutionStatus status) => status switch
    {
        QueuedExecutionStatus.Syncing => SyncStatus.Syncing,
        QueuedExecutionStatus.Completed => SyncStatus.Synced,
        QueuedExecutionStatus.Skipped => SyncStatus.Skipped,
        QueuedExecutionStatus.Error => SyncStatus.Errored,
        _ => SyncStatus.NotSynced,
    };

    /// <summary>
    /// A group syncing or failed says so; otherwise it is synced when all its items are (skipped
    /// when all were skipped), partially synced when some are, and not synced when none is.
    /// </summary>
    public static SyncStatus OfGroup(QueuedExecutionGroup group)
    {
        var statuses = group.QueuedExecutions.Select(item => item.Status).ToList();
        if (statuses.Contains(QueuedExecutionStatus.Syncing))
            return SyncStatus.Syncing;
        if (statuses.Contains(QueuedExecutionStatus.Error))
            return SyncStatus.Errored;
        if (statuses.All(IsFinished))
            return statuses.All(status => status == QueuedExecutionStatus.Skipped) ? SyncStatus.Skipped : SyncStatus.Synced;
        return statuses.Any(IsFinished) ? SyncStatus.PartiallySynced : SyncStatus.NotSynced;
    }

    /// <summary>
    /// The app's title as the environment lists it, else the name the group was stored with.
    /// </summary>
    public static string TitleOf(IClientStateReader clientState, QueuedExecutionGroup group) =>
        clientState.TryGetState().Bind(state => state.FindApp(group.AppId)).Match(found => found.app.Title, () => group.FallbackAppName);
}
