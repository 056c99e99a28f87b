using System.Diagnostics.CodeAnalysis;
using ElbeRix.Framework.Util;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home;

namespace ElbeRix.Flow.Client.Presenter.Search;

/// <summary>
/// An app found by a search, within its package.
/// </summary>
public record SearchResultApp(ApplicationPackageId ApplicationPackageId, AppId AppId);

/// <summary>
/// One hit of a search: an app, an inbox or an application package.
/// </summary>
public abstract record SearchResult
{
    public bool TryGetAppSearchResult([NotNullWhen(true)] out AppSearchResult? app) => (app = this as AppSearchResult) != null;

    public bool TryGetInboxSearchResult([NotNullWhen(true)] out InboxSearchResult? inbox) => (inbox = this as InboxSearchResult) != null;

    public bool TryGetAppPackageSearchResult([NotNullWhen(true)] out AppPackageSearchResult? appPackage) =>
        (appPackage = this as AppPackageSearchResult) != null;
}

/// <summary>
/// An app found by a search, with its package, its architecture where known, and its colour, title and icon where it
/// has them.
/// </summary>
public record AppSearchResult(AppId ApplicationId, ApplicationPackageId ApplicationPackageId,
    IMaybe<AppArchitectureType> AppArchitectureType, IMaybe<string> Color, IMaybe<string> Title, IMaybe<string> Icon) : SearchResult;

/// <summary>
/// An app's inbox found by a search, with its package, and its colour, title and icon where it has them.
/// </summary>
public record InboxSearchResult(AppId AppId, ApplicationPackageId AppPackageId, IMaybe<string> Color, IMaybe<string> Title, IMaybe<string> Icon)
    : SearchResult;

/// <summary>
/// An application package found by a search, with its title, icon and colour where it has them.
/// </summary>
public record AppPackageSearchResult(ApplicationPackageId Id, IMaybe<string> Title, IMaybe<string> Icon, IMaybe<string> Color) : SearchResult;
