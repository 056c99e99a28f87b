using Client.Core;
using Client.Core.Execution;
using Client.Core.Login;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.HomeNav;

/// <summary>
/// The home bar: the open environment and the user, and the badge of the user's local data and sync
/// work, which changes as preloads run, fail or expire and as queued work syncs.
/// </summary>
public class HomeNavControllerBridge(
    IApplicationStateReader applicationStateReader,
    IExceptionCatcher exceptionCatcher,
    IJobManager jobManager,
    EnvironmentSelection environmentSelection,
    IPreloadService preloadService,
    IPreloadApplicationChangedEventHandler preloadApplicationChangedEventHandler,
    ISyncWorkManager syncWorkManager,
    IPreloadExpirationCheckScheduler preloadExpirationCheckScheduler,
    IBackgroundTaskRunner backgroundTaskRunner)
{
    private Action _changed = () => { };
    private bool _subscribed;

    /// <summary>
    /// The organisation and environment, and the initials of the user's name (of the address when the
    /// name is not known).
    /// </summary>
    public (string FullEnvironmentName, string UserInitials) GetHeader() => applicationStateReader.GetSessionStateReader()
        .Bind(reader => reader.GetState())
        .Select(session => ($"{session.CustomerEnvironment.OrganizationName} {session.CustomerEnvironment.EnvironmentName}",
            Initials(session.TokenState.GetNameOfUser().Otherwise(() => session.TokenState.GetEmailOfUser().Otherwise(string.Empty)))))
        .Otherwise((string.Empty, string.Empty));

    public async Task<MyDataStatus> GetMyDataStatus()
    {
        var (pending, errored) = await syncWorkManager.GetSyncWorkState();
        var hasLocalData = applicationStateReader.MatchClientState(() => false, client => client.GetState().FindPreloadApps().Count > 0);
        return (hasLocalData || pending || errored ? MyDataStatus.Enabled : MyDataStatus.None)
               | (pending || preloadService.IsProcessingAnyPreloadResources() ? MyDataStatus.Pending : MyDataStatus.None)
               | (await preloadService.HasAnyPreloadResourceExpired() ? MyDataStatus.Warning : MyDataStatus.None)
               | (errored || preloadService.HasAnyPreloadResourcesFailed() ? MyDataStatus.Error : MyDataStatus.None);
    }

    /// <summary>
    /// Tells of each change the badge may follow; plans the check for the next preload to expire.
    /// </summary>
    public void SubscribeToChanges(Action changed)
    {
        _changed = changed;
        preloadExpirationCheckScheduler.Schedule();
        if (_subscribed)
            return;
        _subscribed = true;
        preloadService.OnPreloadReferenceChanged += (_, _) => _changed();
        preloadApplicationChangedEventHandler.OnPreloadApplicationsChanged += (_, _) => _changed();
        syncWorkManager.SyncWorkChanged += (_, _) => _changed();
        preloadExpirationCheckScheduler.PreloadExpired += (_, _) => _changed();
    }

    private static string Initials(string name) => string.Concat(name.Split([' ', '.', '@'], StringSplitOptions.RemoveEmptyEntries)
        .Take(2).Select(part => char.ToUpperInvariant(part[0])));
}
