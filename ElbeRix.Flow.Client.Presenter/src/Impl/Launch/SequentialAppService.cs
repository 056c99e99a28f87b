using Client.Core;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Launch;

/// <summary>
/// Starts, goes on with and stops the executions of sequential apps through Client.Core: an app has
/// at most one running execution, which a start takes up again (from memory, or from its saved state
/// after a restart of the client).
/// </summary>
public class SequentialAppService
{
    private readonly IApplicationStateReader _applicationStateReader;
    private readonly ExecutionService _executionService;
    private readonly IJobManager _jobManager;

    public SequentialAppService(
        IApplicationStateReader applicationStateReader,
        ExecutionService executionService,
        IJobManager jobManager,
        IMaybe<IExecutionRunState> executionRunState,
        ITranslatedStringsResolver translatedStringsResolver,
        EngineRuntimeOptionsProvider engineRuntimeOptionsProvider)
    {
        _applicationStateReader = applicationStateReader;
        _executionService = executionService;
        _jobManager = jobManager;
    }

    public async Task<ExecutionStartInfo> Start(AppId appId)
    {
        var job = _jobManager.FindLocalRunningJob(appId).TryGetValue(out var running) && await Resume(running) is { } resumed
            ? resumed
            : await _jobManager.StartLocal(await _executionService.PrepareAppExecution(appId, Actually.No<AppVersion>(),
                Actually.No<IEnvironment<Value>>(), shouldLog: false, ignoreExpiredIfAllowed: false));
        return new ExecutionStartInfo(job.ExecutionId, Actually.No<AppVersionReference>());
    }

    /// <summary>
    /// A new execution of the app at this content from these start variables (Client.Core's component start),
    /// replacing the app's running one.
    /// </summary>
    public async Task<ExecutionStartInfo> StartWithParameters(AppId appId, AppContentKey contentKey, ApplicationPackageId packageId,
        Dictionary<AppId, AppVersion> componentVersions, IEnvironment<Value> startVariables)
    {
        await Stop(appId);
        var job = await _jobManager.StartLocal(await _executionService.PrepareComponentExecution(packageId, appId, contentKey,
            startVariables.ToSome(), componentVersions));
        return new ExecutionStartInfo(job.ExecutionId, Actually.No<AppVersionReference>());
    }

    /// <summary>
    /// Starts an inbox's task, or goes on with its execution where one is running.
    /// </summary>
    public async Task<ExecutionStartInfo> StartTask(AppVersionReference inboxAppReference, InboxTaskMetadata task)
    {
        var job = (await _jobManager.FindLocalRunningInboxTaskJob(inboxAppReference.AppId, task.Key)).TryGetValue(out var running)
                  && await Resume(running) is { } resumed
            ? resumed
            : await _jobManager.StartLocalTask(await _executionService.PrepareInboxTaskExecution(inboxAppReference, task.Key, ignoreExpiredIfAllowed: false), task);
        return new ExecutionStartInfo(job.ExecutionId, inboxAppReference.ToSome());
    }

    /// <summary>
    /// An execution saved at its end (the window closed there) is not taken up again: it is stopped, and none is given.
    /// </summary>
    private async Task<Job?> Resume(LocalRunningJobState running)
    {
        var job = FindInMemory(running.ExecutionId).TryGetValue(out var held)
            ? held
            : await _jobManager.ResumePausedExecution(await _executionService.GetPausedExecution(running));
        if (!job.IsAtEOW)
            return job;
        await _jobManager.StopRunningExecution(job);
        return null;
    }

    public async Task Stop(AppId appId)
    {
        if (!_jobManager.FindLocalRunningJob(appId).TryGetValue(out var running))
            return;
        if (FindInMemory(running.ExecutionId).TryGetValue(out var job))
            await _jobManager.StopRunningExecution(job);
        else
            await _jobManager.StopPausedExecution(running);
    }

    private IMaybe<Job> FindInMemory(ExecutionId executionId) =>
        _applicationStateReader.GetJobContainer().Bind(jobs =>
            jobs.GetMemoryState().Jobs.TryGetValue(executionId, out var job) ? job.ToSome() : Actually.No<Job>());
}
