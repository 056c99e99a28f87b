/*
 * Feeds the search from an AppCatalog built over the application state, jobs, favourites and
 * inboxes. The presenter reads and writes through the querist and mutator interfaces, while
 * SearchProvider takes the raw package and app pairs from the internal GetApps and turns matches
 * into results with the shared Result. Recent apps are the recent service's ids that the catalog
 * can still find. SearchProvider trims the text, matches without regard to case, and lists
 * matching packages before apps when no package is chosen.
 */
using Client.Core;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Search;

public interface ISearchViewQuerist
{
    /// <summary>
    /// The apps started last that the environment still has, the last one first.
    /// </summary>
    IReadOnlyList<SearchResult> GetRecentApplications();

    Task<IApplication> GetApplication(AppId appId);
    ContextualMenuState GetMenuState(AppId appId);
    InboxTransition GetInbox(AppId appId);
}

public interface ISearchViewMutator
{
    void ToggleFavorite(AppId appId);
}

/// <summary>
/// The apps, inboxes and packages of the environment that the search looks through.
/// </summary>
public class SearchViewBridge(
    IApplicationStateReader applicationStateReader,
    IFavoriteService favoriteService,
    IJobManager jobManager,
    IRecentApplicationService recentApplicationService,
    IInboxService inboxService,
    ITranslatedStringsResolver translatedStringsResolver,
    IApplicationService applicationService,
    IDiagnosticEnabledChecker diagnosticEnabledChecker) : ISearchViewQuerist, ISearchViewMutator
{
    /// <summary>
    /// One catalog per bridge, built from the injected services, so every query of this bridge goes
    /// through the same instance.
    /// </summary>
    private readonly AppCatalog _catalog = new(applicationStateReader, jobManager, favoriteService, inboxService);

    internal IReadOnlyList<(AppPackage Package, App App)> GetApps() => _catalog.GetApps();

    /// <summary>
    /// Ids the catalog no longer finds yield an empty array and drop out, while the service's order
    /// is kept: recent [A, B, C] with B gone gives results for A and C.
    /// </summary>
    public IReadOnlyList<SearchResult> GetRecentApplications() => [.. recentApplicationService.GetRecentApplications()
        .SelectMany(appId => _catalog.Find(appId).Match(entry => new[] { Result(entry.Package, entry.App) }, () => []))];

    public Task<IApplication> GetApplication(AppId appId) => _catalog.GetApplication(appId);

    public ContextualMenuState GetMenuState(AppId appId) => _catalog.GetMenuState(appId);

    /// <summary>
    /// Always asks with the default inbox transition context.
    /// </summary>
    public InboxTransition GetInbox(AppId appId) => _catalog.GetInbox(appId, InboxTransitionContext.Default);

    public void ToggleFavorite(AppId appId) => favoriteService.ToggleFavorite(appId);

    /// <summary>
    /// Inboxes become inbox results without an architecture; every other app becomes an app result
    /// that carries one.
    /// </summary>
    internal static SearchResult Result(AppPackage package, App app) => app.IsInbox
        ? new InboxSearchResult(app.AppId, package.Id, app.Color.ToSome(), app.Title.ToSome(), app.Icon.ToSome())
        : new AppSearchResult(app.AppId, package.Id, app.Architecture.ToSome(), app.Color.ToSome(), app.Title.ToSome(), app.Icon.ToSome());
}

/// <summary>
/// Finds the packages (when no package is chosen), apps and inboxes whose title or description holds
/// the text, in any case; an empty text finds nothing.
/// </summary>
public class SearchProvider(SearchViewBridge bridge)
{
    public IReadOnlyList<SearchResult> Search(string text, ApplicationPackageId? packageId)
    {
        // Null, empty or blank text returns an empty list before the catalog is read.
        if (string.IsNullOrWhiteSpace(text))
            return [];
        // The text is trimmed before matching, so "  mail " finds an app titled "Email".
        bool Holds(string value) => value.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase);
        // With no package chosen every entry stays; otherwise only the apps of that package.
        var apps = bridge.GetApps().Where(entry => packageId is not { } chosen || entry.Package.Id == chosen).ToList();
        // Each package is listed once however many apps it has, and only its title is matched.
        var packages = packageId is null
            ? apps.Select(entry => entry.Package).DistinctBy(package => package.Id).Where(package => Holds(package.Title))
                .Select(package => (SearchResult)new AppPackageSearchResult(package.Id, package.Title.ToSome(), package.Icon.ToSome(), package.Color.ToSome()))
            : [];
        // Packages come first, then apps whose title or description matches; an app of a matched
        // package shows only if it matches itself.
        return [.. packages, .. apps.Where(entry => Holds(entry.App.Title) || Holds(entry.App.Description))
            .Select(entry => SearchViewBridge.Result(entry.Package, entry.App))];
    }
}
