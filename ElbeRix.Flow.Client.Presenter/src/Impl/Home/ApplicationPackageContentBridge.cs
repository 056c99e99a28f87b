/*
 * Serves one package's view from the client state by filtering a catalog of the open environment
 * to a single package id. Query methods build the app and inbox cards from it. Inbox changes are
 * forwarded only when they concern this package. Reload loads the packages from the server first
 * and asks for inbox tasks after. Without an open environment, the name and content come back
 * empty and Reload throws.
 */
using Client.Core;
using Client.Core.Applications;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// The read side the package view asks for its name, cards, menu state and inbox transitions.
/// </summary>
public interface IApplicationPackageContentQuerist
{
    string GetPackageName();
    Task<ApplicationPackageContentCollection> GetContent();
    Task<bool> IsAnyInboxLoading();
    Task<IApplication> GetApplication(AppId appId);
    ContextualMenuState GetMenuState(AppId appId);
    InboxTransition GetInbox(AppId appId);

    /// <summary>
    /// Tells of each change of the tasks of one of the package's inboxes.
    /// </summary>
    void SubscribeToInboxChanges(Action<AppId> changed);
}

/// <summary>
/// The write side, for reloading, refreshing inboxes and toggling favourites.
/// </summary>
public interface IApplicationPackageContentMutator
{
    /// <summary>
    /// Loads the app packages from the server and asks for the tasks of the package's inboxes.
    /// </summary>
    Task Reload();

    /// <summary>
    /// Asks for the tasks of the package's inboxes, which Client.Core makes anew when those held are old.
    /// </summary>
    Task RefreshInboxes();

    void ToggleFavorite(AppId appId);
}

/// <summary>
/// One package's apps and inboxes from the client state, as the package view shows them.
/// </summary>
public class ApplicationPackageContentBridge(
    ApplicationPackageId applicationPackageId,
    IApplicationStateReader applicationStateReader,
    IJobManager jobManager,
    IFavoriteService favoriteService,
    IReloadService reloadService,
    IInboxService inboxService,
    IApplicationService applicationService,
    IDiagnosticEnabledChecker diagnosticEnabledChecker,
    FailureMessageFactory failureMessageFactory) : IApplicationPackageContentQuerist, IApplicationPackageContentMutator
{
    /// <summary>
    /// Each bridge has a catalog of its own, so a later SubscribeToInboxChanges on this bridge
    /// replaces its earlier listener. The catalog unsubscribes before subscribing, so the inbox
    /// service never holds it twice.
    /// </summary>
    private readonly AppCatalog _catalog = new(applicationStateReader, jobManager, favoriteService, inboxService);

    /// <summary>
    /// Empty when no environment is open or the package id is not in the client state.
    /// </summary>
    public string GetPackageName() => applicationStateReader.MatchClientState(() => string.Empty,
        client => client.GetState().AppPackages.TryGetValue(applicationPackageId, out var package) ? package.Title : string.Empty);

    public async Task<ApplicationPackageContentCollection> GetContent()
    {
        var cards = new List<IEither<Application, InboxApp>>();
        // Cards are made one at a time in catalog order. An inbox card awaits its task state,
        // taken from the last update told of, or else from the inbox service.
        foreach (var (package, app) in Apps())
            cards.Add(await _catalog.GetCard(package, app));
        return new ApplicationPackageContentCollection(cards);
    }

    public Task<bool> IsAnyInboxLoading() => _catalog.IsAnyInboxLoading(Inboxes());

    public Task<IApplication> GetApplication(AppId appId) => _catalog.GetApplication(appId);

    public ContextualMenuState GetMenuState(AppId appId) => _catalog.GetMenuState(appId);

    public InboxTransition GetInbox(AppId appId) => _catalog.GetInbox(appId, InboxTransitionContext.Default);

    /// <summary>
    /// The catalog tells of inboxes from every package. Only those whose app is in this package at
    /// the moment of the change reach the caller.
    /// </summary>
    public void SubscribeToInboxChanges(Action<AppId> changed) => _catalog.SubscribeToInboxChanges(inbox =>
    {
        if (Apps().Any(entry => entry.App.AppId == inbox.AppId))
            changed(inbox.AppId);
    });

    public async Task Reload()
    {
        // The packages are reloaded before the inboxes are refreshed, so that Inboxes() reads the
        // state just loaded. With no environment open, the exception is raised inside the lambda
        // passed to Worded, before any load.
        await failureMessageFactory.Worded(() => reloadService.ReloadPackages(applicationStateReader.GetClientContainer()
            .Otherwise(() => throw new InvalidOperationException("No environment is open.")), CancellationToken.None));
        await RefreshInboxes();
    }

    /// <summary>
    /// The inboxes are asked one after another, with the preview refresh context.
    /// </summary>
    public Task RefreshInboxes() => _catalog.RefreshInboxes(Inboxes(), InboxTaskRefreshContext.ShowPreview);

    public void ToggleFavorite(AppId appId) => favoriteService.ToggleFavorite(appId);

    /// <summary>
    /// The filter runs on every call, so results follow the current client state.
    /// </summary>
    private IEnumerable<(AppPackage Package, App App)> Apps() =>
        _catalog.GetApps().Where(entry => entry.Package.Id == applicationPackageId);

    private IEnumerable<App> Inboxes() => Apps().Where(entry => entry.App.IsInbox).Select(entry => entry.App);
}
