/*
 * Keeps the job registry in two parts: an immutable snapshot of job states that is written to
 * storage, and an in-memory map from execution id to live Job objects. Every change goes through
 * UpdateState, which lets one writer in at a time with a one-slot semaphore. It builds the new
 * snapshot, persists it only when it differs, and then swaps in the new memory map. Readers take
 * the current snapshots without locking and rely on their immutability. Jobs are put into one of
 * three persisted maps by kind, while removal clears an id from all three.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public class JobStateContainer : IJobStateContainer, IJobStateReader, IJobStateWriter
{
    private readonly IJobStateStorage _jobStateStorage;
    private readonly SemaphoreSlim _lockSemaphore = new(1, 1);
    private JobStates _jobStorageState;
    private MemoryJobStates _memoryJobState;

    private JobStateContainer(IJobStateStorage storage, JobStates jobStorageState)
    {
        _jobStateStorage = storage;
        _jobStorageState = jobStorageState;
        _memoryJobState = CreateNewMemoryState();
    }

    public static JobStateContainer CreateNew(IJobStateStorage storage) =>
        new(storage, CreateNewStorageState());

    /// <summary>
    /// With no stored entry, or JSON that reads back as null, the container starts with three empty
    /// maps instead.
    /// </summary>
    public static async Task<IJobStateContainer> FromStorage(IJobStateStorage storage) =>
        (await storage.Read()).Match(state => new JobStateContainer(storage, state), () => CreateNew(storage));

    private static JobStates CreateNewStorageState() => new(
        ImmutableDictionary<ExecutionId, LocalRunningJobState>.Empty,
        ImmutableDictionary<ExecutionId, SubAppRunningJobState>.Empty,
        ImmutableDictionary<ExecutionId, DiagnosticQueuedExecutionJobState>.Empty);
    private static MemoryJobStates CreateNewMemoryState() => new(ImmutableDictionary<ExecutionId, Job>.Empty);

    public JobStates GetStorageState() => _jobStorageState;
    public MemoryJobStates GetMemoryState() => _memoryJobState;

    public ValueTask Clear() => UpdateState(CreateNewStorageState, CreateNewMemoryState);

    private async ValueTask UpdateState(Func<JobStates> storageUpdater, Func<MemoryJobStates> memoryUpdater)
    {
        // The updater functions run inside the lock because they read the current fields; running
        // them earlier could build on a snapshot another writer has already replaced.
        await _lockSemaphore.WaitAsync();
        try
        {
            var newState = storageUpdater();
            // Record equality compares the three dictionary references. Removing an absent id
            // returns the same ImmutableDictionary instance, so the new record equals the old one
            // and no storage write happens.
            if (newState != _jobStorageState)
            {
                await _jobStateStorage.Write(newState);
                // The field is replaced only after Write completes. If Write throws, the old
                // snapshot and memory map stay as they were, and finally still releases the lock.
                _jobStorageState = newState;
            }
            _memoryJobState = memoryUpdater();
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    public ValueTask PutMainJob(Job job) =>
        PutJob(job, () => _jobStorageState with { LocalJobs = _jobStorageState.LocalJobs.TryInsertOrUpdate(job.ExecutionId, job.ToLocalJobState()) });
    public ValueTask PutSubJob(Job job) =>
        PutJob(job, () => _jobStorageState with { SubAppJobs = _jobStorageState.SubAppJobs.TryInsertOrUpdate(job.ExecutionId, job.ToSubJobState()) });
    public ValueTask PutDiagnosticQueuedExecutionJob(Job job) =>
        PutJob(job, () => _jobStorageState with { DiagnosticQueuedExecutionJobs = _jobStorageState.DiagnosticQueuedExecutionJobs.TryInsertOrUpdate(job.ExecutionId, job.ToDiagnosticQueuedExecutionJobState()) });

    private ValueTask PutJob(Job job, Func<JobStates> storageUpdateFunc) =>
        UpdateState(storageUpdateFunc, () => new MemoryJobStates(_memoryJobState.Jobs.TryInsertOrUpdate(job.ExecutionId, job)));

    public ValueTask RemoveJob(Job job) =>
        UpdateState(
            () => new JobStates(_jobStorageState.LocalJobs.Remove(job.ExecutionId), _jobStorageState.SubAppJobs.Remove(job.ExecutionId), _jobStorageState.DiagnosticQueuedExecutionJobs.Remove(job.ExecutionId)),
            () => new MemoryJobStates(_memoryJobState.Jobs.Remove(job.ExecutionId)));

    public ValueTask RemoveJobById(ExecutionId id) =>
        UpdateState(
            () => new JobStates(_jobStorageState.LocalJobs.Remove(id), _jobStorageState.SubAppJobs.Remove(id), _jobStorageState.DiagnosticQueuedExecutionJobs.Remove(id)),
            () => new MemoryJobStates(_memoryJobState.Jobs.Remove(id)));

    /// <summary>
    /// Returns the current snapshot unchanged, so only the live Job is dropped and nothing is
    /// written to storage.
    /// </summary>
    public ValueTask ForgetMemoryJob(Job job) =>
        UpdateState(() => _jobStorageState, () => new(_memoryJobState.Jobs.Remove(job.ExecutionId)));
}

public record JobStates(
    ImmutableDictionary<ExecutionId, LocalRunningJobState> LocalJobs,
    ImmutableDictionary<ExecutionId, SubAppRunningJobState> SubAppJobs,
    ImmutableDictionary<ExecutionId, DiagnosticQueuedExecutionJobState> DiagnosticQueuedExecutionJobs)
{
    /// <summary>
    /// Replaces a null third map with an empty one, so later TryInsertOrUpdate and Remove calls
    /// always have a dictionary to work on.
    /// </summary>
    public ImmutableDictionary<ExecutionId, DiagnosticQueuedExecutionJobState> DiagnosticQueuedExecutionJobs { get; init; } =
        DiagnosticQueuedExecutionJobs ?? ImmutableDictionary<ExecutionId, DiagnosticQueuedExecutionJobState>.Empty;
}

public record MemoryJobStates(ImmutableDictionary<ExecutionId, Job> Jobs);

public static class JobStateExtensions
{
    /// <summary>
    /// Picks the first local job whose application id matches and returns its key. With no match,
    /// it returns none.
    /// </summary>
    public static IMaybe<ExecutionId> GetExecutionId(this JobStates states, AppId id) =>
        states.LocalJobs.FirstOrNone(x => x.Value.ApplicationId == id).TryGetValue(out var pair)
            ? pair.Key.ToSome()
            : Actually.No<ExecutionId>();
}
