using System.Collections.Concurrent;
using Client.Core;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// The apps of the open environment as the home screens show them: those shown in clients, by
/// package, each with whether it has a running execution (paused), whether it is a favourite and,
/// for an inbox, the state of its tasks (as the last change Client.Core told of gives it, which its
/// status query would give only once the making of the tasks has wound up). Without an open
/// environment there are none.
/// </summary>
internal sealed class AppCatalog(IApplicationStateReader applicationStateReader, IJobManager jobManager, IFavoriteService favoriteService, IInboxService inboxService)
    : IInboxTaskUpdatesListener
{
    private readonly ConcurrentDictionary<AppVersionReference, InboxStatusUpdateEvent> _inboxStates = new();
    private Action<AppVersionReference> _inboxChanged = _ => { };

    public IReadOnlyList<(AppPackage Package, App App)> GetApps() => applicationStateReader.MatchClientState(
        () => [],
        client => client.GetState().AppPackages.Values.OrderBy(package => package.Title)
            .SelectMany(package => package.AppVersions.Where(app => app.ShowInClients).Select(app => (package, app))).ToList());

    public IReadOnlyList<(AppPackage Package, App App)> GetInboxes() => [.. GetApps().Where(entry => entry.App.IsInbox)];

    public IMaybe<(AppPackage Package, App App)> Find(AppId appId) => GetApps().FirstOrNone(entry => entry.App.AppId == appId);

    public (AppPackage Package, App App) Get(AppId appId) => Find(appId).Otherwise(() => throw new InvalidOperationException($"The app {appId} is not in the environment."));

    public bool IsFavorite(AppId appId) => favoriteService.GetFavorites().Contains(appId);

    public bool IsRunning(AppId appId) => jobManager.FindLocalRunningJob(appId).IsSome();

    public ContextualMenuState GetMenuState(AppId appId) => new(Get(appId).App.IsInbox, IsRunning(appId), IsFavorite(appId));

    public static AppVersionReference Reference(App app) => new(app.AppId, app.VersionId);

    public async Task<IApplication> GetApplication(AppId appId)
    {
        var (package, app) = Get(appId);
        return (await GetCard(package, app)).Match<IApplication>(card => card, inbox => inbox);
    }

    public InboxTransition GetInbox(AppId appId, InboxTransitionContext context) => new(Reference(Get(appId).App), context);

    /// <summary>
    /// The number of an inbox's tasks, whether they are being made, and whether making them failed.
    /// </summary>
    public async Task<InboxState> GetInboxState(App inbox) => (_inboxStates.TryGetValue(Reference(inbox), out var known)
        ? known : await inboxService.GetCurrentInboxStatus(Reference(inbox))) switch
    {
        TasksGenerationInProgressEvent => new InboxState(0, true, false),
        TaskGenerationFailedEvent failed => new InboxState(failed.RunningTasks.Count, false, true),
        TasksUpdatedEvent updated => new InboxState(updated.NewTasks.Count, false, false),
        _ => new InboxState(0, false, false),
    };

    /// <summary>
    /// Tells of each change of an inbox's tasks (being made, made, failed); a later subscription
    /// replaces this one.
    /// </summary>
    public void SubscribeToInboxChanges(Action<AppVersionReference> changed)
    {
        _inboxChanged = changed;
        inboxService.UnsubscribeToInboxTaskChanges(this);
        inboxService.SubscribeToInboxTaskChanges(this);
    }

    public void OnInboxStatusUpdated(InboxStatusUpdateEvent updateEvent)
    {
        _inboxStates[updateEvent.InboxAppReference] = updateEvent;
        _inboxChanged(updateEvent.InboxAppReference);
    }

    public async Task<bool> IsAnyInboxLoading(IEnumerable<App> inboxes)
    {
        foreach (var inbox in inboxes)
            if ((await GetInboxState(inbox)).IsLoading)
                return true;
        return false;
    }

    /// <summary>
    /// Asks for the tasks of the inboxes, which Client.Core makes anew when those held are older than
    /// the context allows.
    /// </summary>
    public async Task RefreshInboxes(IEnumerable<App> inboxes, InboxTaskRefreshContext context)
    {
        foreach (var inbox in inboxes)
            await inboxService.RefreshInboxTasks(Reference(inbox), context, ignoreExpiredIfAllowed: false);
    }

    public async Task<IEither<Application, InboxApp>> GetCard(AppPackage package, App app)
    {
        if (!app.IsInbox)
            return new Either<Application, InboxApp>(new Application(app.AppId, package.Id, app.Architecture, app.Title, app.Description, app.Icon,
                app.Color, app.VersionNumber, IsRunning(app.AppId), app.HasErrors, IsFavorite(app.AppId)));
        var state = await GetInboxState(app);
        return new Either<Application, InboxApp>(new InboxApp(app.AppId, package.Id, app.Title, app.Description, app.Icon, app.Color,
            app.VersionNumber, app.HasErrors, IsFavorite(app.AppId), state.Tasks, state.IsLoading, state.Failed));
    }

    public async Task<IReadOnlyList<IEither<FavoriteApplication, FavoriteInbox>>> GetFavoriteCards()
    {
        var favorites = favoriteService.GetFavorites();
        var cards = new List<IEither<FavoriteApplication, FavoriteInbox>>();
        foreach (var (package, app) in GetApps().Where(entry => favorites.Contains(entry.App.AppId)).DistinctBy(entry => entry.App.AppId))
        {
            var favorite = new FavoriteApp(app.AppId, app.Title, app.Architecture);
            cards.Add((await GetCard(package, app)).Match(
                card => new Either<FavoriteApplication, FavoriteInbox>(
                    new FavoriteApplication(favorite, package.Id, app.Icon, app.Color, app.Description, card.IsPaused, app.HasErrors)),
                inbox => new Either<FavoriteApplication, FavoriteInbox>(new FavoriteInbox(favorite, package.Id, app.Icon, app.Color, app.Description,
                    app.HasErrors, inbox.NbrOfTasks, inbox.IsLoading, inbox.FailedDuringLoading))));
        }
        return cards;
    }
}

/// <summary>
/// What an inbox holds: its number of tasks, whether they are being made and whether that failed.
/// </summary>
internal sealed record InboxState(int Tasks, bool IsLoading, bool Failed);
