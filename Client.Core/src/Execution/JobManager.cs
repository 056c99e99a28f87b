/*
 * Starts, resumes and stops workflow jobs that run locally. Started and resumed jobs are
 * registered as main jobs in the shared job state container, which puts them in its persisted
 * local-job map. Lookups read that container's storage snapshot, and the inbox-task lookup first
 * joins it with the inbox's running-task list by task key. Starting a task job records it in the
 * inbox after the job is registered. Stopping removes the inbox entry whether or not cancelling
 * succeeds.
 */
using Client.Glossary;
using Client.Core.Inbox;
using Client.Core.Storage;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public class JobManager : IJobManager
{
    private readonly IJobStateContainer _jobStateContainer;
    private readonly IExecutionService _executionService;
    private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;
    private readonly IQueuedExecutionScheduler _queuedExecutionScheduler;
    private readonly IInboxStorageReader _inboxStorageReader;
    private readonly IInboxStorageWriter _inboxStorageWriter;

    public JobManager(
        IJobStateContainer jobStateContainer,
        IExecutionService executionService,
        IQueuedExecutionStorageManager queuedExecutionStorageManager,
        IQueuedExecutionScheduler queuedExecutionScheduler,
        IInboxStorageReader inboxStorageReader,
        IInboxStorageWriter inboxStorageWriter)
    {
        _jobStateContainer = jobStateContainer;
        _executionService = executionService;
        _queuedExecutionStorageManager = queuedExecutionStorageManager;
        _queuedExecutionScheduler = queuedExecutionScheduler;
        _inboxStorageReader = inboxStorageReader;
        _inboxStorageWriter = inboxStorageWriter;
    }

    public async ValueTask<Job> StartLocal(PreparedExecution prepared)
    {
        var job = CreateJob(prepared.AppName, prepared.Execution, prepared.PreloadResourceIdByVariableName, prepared.AppContentKey);
        // SaveState completes before PutMainJob, so the container lists the job only after the
        // job's own state write; ResumePausedExecution skips this call.
        await job.SaveState();
        await _jobStateContainer.PutMainJob(job);
        return job;
    }

    public async ValueTask<Job> StartLocalTask(PreparedExecution prepared, InboxTaskMetadata task)
    {
        // The running-task entry is added only after the job is registered, so an exception from
        // StartLocal leaves no inbox record behind.
        var job = await StartLocal(prepared);
        await _inboxStorageWriter.AddRunningTask(
            new AppVersionReference(prepared.Execution.AppId, prepared.Execution.AppVersion), task, prepared.Execution.Identity);
        return job;
    }

    /// <summary>
    /// ImmutableDictionary does not define an enumeration order, so if one app has several local
    /// jobs, which one is returned is not fixed.
    /// </summary>
    public IMaybe<LocalRunningJobState> FindLocalRunningJob(AppId appId) =>
        _jobStateContainer.GetStorageState().LocalJobs.Values.FirstOrNone(state => state.ApplicationId == appId);

    /// <summary>
    /// Takes the first running inbox task of the app whose metadata key matches, then looks up its
    /// execution id in the local-job map. An inbox entry with no matching local job yields none
    /// rather than an error.
    /// </summary>
    public async Task<IMaybe<LocalRunningJobState>> FindLocalRunningInboxTaskJob(AppId appId, string key) =>
        (await _inboxStorageReader.GetRunningTasks(appId))
        .Where(x => x.Metadata.Key == key)
        .Select(x => x.ExecutionId)
        .FirstOrNone()
        .Bind(id => _jobStateContainer.GetStorageState().LocalJobs.TryGetValue(id, out var state)
            ? state.ToSome()
            : new None<LocalRunningJobState>());

    public bool HasLocalRunningJob(ExecutionId executionId) =>
        _jobStateContainer.GetStorageState().LocalJobs.ContainsKey(executionId);

    public async ValueTask<Job> ResumePausedExecution(PausedExecution paused)
    {
        var job = CreateJob(paused.AppName, paused.Execution, paused.PreloadResourceIdByVariableName, paused.AppContentKey);
        await _jobStateContainer.PutMainJob(job);
        return job;
    }

    public ValueTask StopRunningExecution(Job job) => StopExecution(job.ToLocalJobState(), job);

    public ValueTask StopPausedExecution(LocalRunningJobState localJob) => StopExecution(localJob, null);

    private async ValueTask StopExecution(LocalRunningJobState localJob, Job? job)
    {
        try
        {
            // A paused execution has no live Job object, so one is rebuilt from the paused record
            // fetched from the execution service before it is cancelled.
            if (job == null)
            {
                var paused = await _executionService.GetPausedExecution(localJob);
                job = CreateJob(paused.AppName, paused.Execution, paused.PreloadResourceIdByVariableName, paused.AppContentKey);
            }
            await job.Cancel();
        }
        catch
        {
            // If fetching or cancelling throws, the id is dropped from both the persisted and the
            // in-memory state so it no longer counts as running. The exception is swallowed and
            // not rethrown.
            await _jobStateContainer.RemoveJobById(localJob.ExecutionId);
        }
        finally
        {
            // Runs after both the cancel path and the fallback removal, so the inbox running-task
            // entry is removed in either case.
            await _inboxStorageWriter.RemoveRunningTask(localJob.ApplicationId, localJob.ExecutionId);
        }
    }

    /// <summary>
    /// Used by start, resume and stop so every job is wired to the same container, queued-execution
    /// storage and scheduler, with Actually.No passed for its Job and string arguments.
    /// </summary>
    private Job CreateJob(
        string appName,
        UserWorkflowExecution execution,
        IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName,
        AppContentKey appContentKey)
        => new(appName, execution, _jobStateContainer, _queuedExecutionStorageManager, Actually.No<Job>(), Actually.No<string>(),
            preloadResourceIdByVariableName, _queuedExecutionScheduler, appContentKey);
}
