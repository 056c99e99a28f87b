namespace ElbeRix.Flow.Client.Presenter.Home;

/// <summary>
/// Starts the apps of an environment.
/// </summary>
public interface IApplicationService;

/// <summary>
/// The apps the user marked as favourite in an environment.
/// </summary>
public interface IFavoriteService;

/// <summary>
/// The apps the user started last in an environment.
/// </summary>
public interface IRecentApplicationService;
