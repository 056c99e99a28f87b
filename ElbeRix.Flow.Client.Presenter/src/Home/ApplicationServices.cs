using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Home;

/// <summary>
/// Starts the apps of an environment.
/// </summary>
public interface IApplicationService
{
    /// <summary>
    /// Starts the app, or goes on with its execution where one is running.
    /// </summary>
    Task<AppLaunch> Start(AppId appId);

    /// <summary>
    /// Stops the app's running execution, if any, and starts it anew.
    /// </summary>
    Task<AppLaunch> Restart(AppId appId);

    /// <summary>
    /// Starts an inbox's task, or goes on with its execution where one is running.
    /// </summary>
    Task<ExecutionStartInfo> StartTask(AppVersionReference inboxAppReference, InboxTaskMetadata task);

    /// <summary>
    /// Stops the app's running execution, if any.
    /// </summary>
    Task Stop(AppId appId);

    /// <summary>
    /// Starts an execution of the app at this content, in this package with these component versions, from
    /// these start variables (a designer's diagnostic start).
    /// </summary>
    Task<ExecutionStartInfo> StartWithParameters(AppId appId, AppContentKey contentKey, ApplicationPackageId packageId,
        Dictionary<AppId, AppVersion> componentVersions, IEnvironment<Value> startVariables);
}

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
