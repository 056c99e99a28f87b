/*
 * Connects the home view to the client state. Packages come straight from the held client state,
 * while favourites, menu states and inboxes go through one app catalog. The organisation and its
 * logo come from the session. A reload loads packages, then variables, then the inboxes' tasks in
 * that order, and afterwards starts the offline download without awaiting it. The reload and the
 * download each run under the exception catcher with the failure message factory.
 */
using Client.Core;
using Client.Core.Applications;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared.Branding;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// The reading side that the home view presenter uses.
/// </summary>
public interface IHomeViewQuerist
{
    ApplicationPackageCollection GetPackages();
    Task<FavorizedAppsCollection> GetFavorites();
    Task<bool> IsAnyInboxLoading();
    IMaybe<OrganizationId> GetOrganization();
    OrganizationLogoSource GetLogo();
    Task<IApplication> GetApplication(AppId appId);
    ContextualMenuState GetMenuState(AppId appId);
    InboxTransition GetInbox(AppId appId, InboxTransitionContext context);

    /// <summary>
    /// Tells of each change of an inbox's tasks (being made, made, failed).
    /// </summary>
    void SubscribeToInboxChanges(Action changed);
}

/// <summary>
/// The changing side that the home view presenter uses.
/// </summary>
public interface IHomeViewMutator
{
    /// <summary>
    /// Loads the app packages and variables from the server, asks for the inboxes' tasks (all anew
    /// when the user asked for the reload), and starts the download of what the apps need offline.
    /// </summary>
    Task Reload(bool byUser);

    void ToggleFavorite(AppId appId);
}

/// <summary>
/// The home view's reading and changing of the environment: its packages, favourites and inboxes from
/// the client state, the reload through Client.Core, the organisation's logo.
/// </summary>
public class HomeViewBridge(
    IExceptionCatcher exceptionCatcher,
    IApplicationStateReader applicationStateReader,
    IReloadService reloadService,
    IJobManager jobManager,
    IFavoriteService favoriteService,
    IApplicationService applicationService,
    ILogoReader logoReader,
    ICancellationStateQuerist cancellationStateQuerist,
    IOfflineDependencyDownloader offlineDependencyDownloader,
    IPreloadExpirationCheckScheduler preloadExpirationCheckScheduler,
    IInboxService inboxService,
    IDiagnosticEnabledChecker diagnosticEnabledChecker,
    FailureMessageFactory failureMessageFactory) : IHomeViewQuerist, IHomeViewMutator
{
    /// <summary>
    /// The catalog is shared by the favourites, the inbox state, the menu state and the
    /// applications, so all of them read through the same services.
    /// </summary>
    private readonly AppCatalog _catalog = new(applicationStateReader, jobManager, favoriteService, inboxService);

    /// <summary>
    /// Only packages with at least one app shown in clients are listed, sorted by title, each with
    /// the count of those apps. For example, with 3 of 5 apps shown the package counts 3, while a
    /// package with none shown is dropped. The list is empty when no client state exists.
    /// </summary>
    public ApplicationPackageCollection GetPackages() => new(applicationStateReader.MatchClientState(() => [],
        client => client.GetState().AppPackages.Values
            .Select(package => (package, count: package.AppVersions.Count(app => app.ShowInClients)))
            .Where(entry => entry.count > 0)
            .OrderBy(entry => entry.package.Title)
            .Select(entry => new ApplicationPackage(entry.package.Id, entry.package.Title, entry.package.Icon, entry.package.Color, entry.count))
            .ToList()));

    public async Task<FavorizedAppsCollection> GetFavorites() => new(await _catalog.GetFavoriteCards());

    /// <summary>
    /// Checks the apps of every inbox the catalog lists at once, not any single inbox.
    /// </summary>
    public Task<bool> IsAnyInboxLoading() => _catalog.IsAnyInboxLoading(_catalog.GetInboxes().Select(entry => entry.App));

    /// <summary>
    /// This is empty when there is no session reader or no session state.
    /// </summary>
    public IMaybe<OrganizationId> GetOrganization() => applicationStateReader.GetSessionStateReader()
        .Bind(reader => reader.GetState()).Select(session => session.CustomerEnvironment.Organization);

    /// <summary>
    /// Without an organisation the logo is OrganizationLogoSource.None.
    /// </summary>
    public OrganizationLogoSource GetLogo() => GetOrganization().Select(logoReader.GetLogo).Otherwise(OrganizationLogoSource.None);

    public Task<IApplication> GetApplication(AppId appId) => _catalog.GetApplication(appId);

    public ContextualMenuState GetMenuState(AppId appId) => _catalog.GetMenuState(appId);

    public InboxTransition GetInbox(AppId appId, InboxTransitionContext context) => _catalog.GetInbox(appId, context);

    /// <summary>
    /// The catalog's callback argument is dropped, so subscribers learn only that something
    /// changed.
    /// </summary>
    public void SubscribeToInboxChanges(Action changed) => _catalog.SubscribeToInboxChanges(_ => changed());

    /// <summary>
    /// Both lambdas return true because Catch is given a function that yields a value.
    /// </summary>
    public Task Reload(bool byUser) => exceptionCatcher.Catch(async () =>
    {
        // This throws inside Catch, so a reload with no open environment goes to the failure
        // message factory rather than to the caller.
        var client = applicationStateReader.GetClientContainer().Otherwise(() => throw new InvalidOperationException("No environment is open."));
        // Packages load before variables, and both load before the inbox refresh, so the inbox
        // list read next comes from the reloaded packages.
        await reloadService.ReloadPackages(client, cancellationStateQuerist.GetToken());
        await reloadService.ReloadVariables(client, cancellationStateQuerist.GetToken());
        // A reload by the user refreshes the inboxes with ManualRefresh. Any other reload uses
        // ShowPreview.
        await _catalog.RefreshInboxes(_catalog.GetInboxes().Select(entry => entry.App),
            byUser ? InboxTaskRefreshContext.ManualRefresh : InboxTaskRefreshContext.ShowPreview);
        // The download is not awaited, so Reload finishes before it does. Its failures go through
        // a catcher of its own, and the expiry check is scheduled only after the download has been
        // awaited.
        _ = exceptionCatcher.Catch(async () =>
        {
            await offlineDependencyDownloader.DownloadOfflineDependencies(cancellationStateQuerist.GetToken());
            preloadExpirationCheckScheduler.Schedule();
            return true;
        }, failureMessageFactory.Create);
        return true;
    }, failureMessageFactory.Create);

    public void ToggleFavorite(AppId appId) => favoriteService.ToggleFavorite(appId);
}
