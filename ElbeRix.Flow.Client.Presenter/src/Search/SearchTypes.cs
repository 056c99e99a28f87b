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
