/*
 * Wraps each start and stop so that failures come worded by the failure message factory. Start and
 * Restart both go through Launch, which tries the app as a navigable app first and otherwise
 * starts it as a sequential execution, then records it as recent. Task and parameter starts go
 * straight to the sequential service and are not recorded.
 */
using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Launch;

/// <summary>
/// Starts an app of the environment as its kind wants it (a navigable app in its view, any other as
/// an execution) and keeps it among the recent apps; a failure comes worded for the user.
/// </summary>
public class ApplicationService(
    SequentialAppService sequentialAppService,
    NavAppService navAppService,
    IRecentApplicationService recentApplicationService,
    FailureMessageFactory failureMessageFactory) : IApplicationService
{
    public Task<AppLaunch> Start(AppId appId) => failureMessageFactory.Worded(() => Launch(appId));

    public Task<AppLaunch> Restart(AppId appId) => failureMessageFactory.Worded(async () =>
    {
        // Stopped first because a sequential start takes up a running execution again; without the
        // stop, Restart would resume it.
        await sequentialAppService.Stop(appId);
        return await Launch(appId);
    });

    public Task<ExecutionStartInfo> StartTask(AppVersionReference inboxAppReference, InboxTaskMetadata task) =>
        failureMessageFactory.Worded(() => sequentialAppService.StartTask(inboxAppReference, task));

    public Task Stop(AppId appId) => failureMessageFactory.Worded(() => sequentialAppService.Stop(appId));

    public Task<ExecutionStartInfo> StartWithParameters(AppId appId, AppContentKey contentKey, ApplicationPackageId packageId,
        Dictionary<AppId, AppVersion> componentVersions, IEnvironment<Value> startVariables) =>
        failureMessageFactory.Worded(() => sequentialAppService.StartWithParameters(appId, contentKey, packageId, componentVersions, startVariables));

    private async Task<AppLaunch> Launch(AppId appId)
    {
        // An app that TryStart accepts as a navigable app never gets a sequential execution.
        var launch = (await navAppService.TryStart(appId)).TryGetValue(out var parameters)
            ? new AppLaunch.NavApp(parameters)
            : (AppLaunch)new AppLaunch.Execution(await sequentialAppService.Start(appId));
        // Reached only when the start did not throw, so a failed launch is not recorded.
        recentApplicationService.Add(appId);
        return launch;
    }
}
