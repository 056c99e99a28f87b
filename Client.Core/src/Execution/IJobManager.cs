/*
 * Starts local jobs, plain or for an inbox task, finds running local jobs by app or inbox key,
 * resumes paused executions and stops running or paused ones.
 */
using Client.Glossary;
using Client.Core.Inbox;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public interface IJobManager
{
    ValueTask<Job> StartLocal(PreparedExecution prepared);
    ValueTask<Job> StartLocalTask(PreparedExecution prepared, InboxTaskMetadata task);
    IMaybe<LocalRunningJobState> FindLocalRunningJob(AppId appId);
    Task<IMaybe<LocalRunningJobState>> FindLocalRunningInboxTaskJob(AppId appId, string key);
    bool HasLocalRunningJob(ExecutionId executionId);
    ValueTask<Job> ResumePausedExecution(PausedExecution paused);
    ValueTask StopRunningExecution(Job job);
    ValueTask StopPausedExecution(LocalRunningJobState localJob);
}
