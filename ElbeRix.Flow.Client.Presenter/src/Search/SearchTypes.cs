using ElbeRix.Framework.Util;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home;

namespace ElbeRix.Flow.Client.Presenter.Search;

/// <summary>
/// An app found by a search, within its package.
/// </summary>
public record SearchResultApp(ApplicationPackageId ApplicationPackageId, AppId AppId);

/// <summary>
/// One hit of a search: an app.
/// </summary>
public record SearchResult(SearchResultApp App, string Title, AppArchitectureType ArchitectureType);

/// <summary>
/// An application package found by a search, with its title, icon and colour where it has them.
/// </summary>
public record AppPackageSearchResult(ApplicationPackageId Id, IMaybe<string> Title, IMaybe<string> Icon, IMaybe<string> Color);
