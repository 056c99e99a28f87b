using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.Home;

/// <summary>
/// Starts the apps of an environment.
/// </summary>
public interface IApplicationService;

/// <summary>
/// The apps the user marked as favourite in an environment.
/// </summary>
public interface IFavoriteService
{
    IReadOnlyCollection<AppId> GetFavorites();
    void ToggleFavorite(AppId appId);
}

/// <summary>
/// The apps the user started last in an environment.
/// </summary>
public interface IRecentApplicationService
{
    /// <summary>
    /// The apps started, the last one first.
    /// </summary>
    IReadOnlyList<AppId> GetRecentApplications();
    void Add(AppId appId);
}
