/*
 * Puts main, sub and diagnostic queued jobs, removes jobs by job or id, forgets memory jobs.
 */
using Client.Glossary;

namespace Client.Core.Execution;

public interface IJobStateWriter
{
    ValueTask PutMainJob(Job job);
    ValueTask PutSubJob(Job job);
    ValueTask PutDiagnosticQueuedExecutionJob(Job job);
    ValueTask RemoveJob(Job job);
    ValueTask RemoveJobById(ExecutionId id);
    ValueTask ForgetMemoryJob(Job job);
}
