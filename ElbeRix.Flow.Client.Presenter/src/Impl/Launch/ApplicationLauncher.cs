using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Launch;

/// <summary>
/// What the screens start, restart and stop apps with: a failure goes to the launch error dispatcher
/// (its message shown, or the log-out when the session is gone), and a failed start leads nowhere.
/// </summary>
public class ApplicationLauncher(IApplicationService applicationService, ErrorDispatcher errorDispatcher, FailureMessageFactory failureMessageFactory)
{
    public Task<IMaybe<AppLaunch>> Start(AppId appId) => Dispatched(() => applicationService.Start(appId));

    public Task<IMaybe<AppLaunch>> Restart(AppId appId) => Dispatched(() => applicationService.Restart(appId));

    public Task<IMaybe<ExecutionStartInfo>> StartWithParameters(AppId appId, AppContentKey contentKey, ApplicationPackageId packageId,
        Dictionary<AppId, AppVersion> componentVersions, IEnvironment<Value> startVariables) =>
        Dispatched(() => applicationService.StartWithParameters(appId, contentKey, packageId, componentVersions, startVariables));
    public Task<IMaybe<ExecutionStartInfo>> StartTask(AppVersionReference inboxAppReference, InboxTaskMetadata task) =>
        Dispatched(() => applicationService.StartTask(inboxAppReference, task));

    public async Task Stop(AppId appId) => await Dispatched(async () =>
    {
        await applicationService.Stop(appId);
        return true;
    });

    private async Task<IMaybe<T>> Dispatched<T>(Func<Task<T>> launch)
    {
        try
        {
            return (await launch()).ToSome();
        }
        catch (Exception exception)
        {
            errorDispatcher.Dispatch(failureMessageFactory.Create(exception));
            return Actually.No<T>();
        }
    }
}
