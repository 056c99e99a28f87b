/*
 * Runs inbox task generation one app reference at a time in the background. Callers enqueue
 * references, and TryStartTaskGeneration, holding a single-permit semaphore, dequeues the next
 * item only when nothing is ongoing and records it with its cancellation source. When a run ends,
 * its success or exception goes to the optional completion handler. AfterTasksGenerated then
 * clears the ongoing slot and starts the next item, so the queue drains in order. RemoveFromQueue
 * rebuilds the queue without the given references and cancels the running one if it matches.
 */
using System.Collections.Concurrent;
using Client.Glossary;
using Client.Core.Execution;
using ElbeRix.Framework;

namespace Client.Core.Inbox;

public class InboxTaskGenerator(
    IBackgroundTaskRunner backgroundTaskRunner,
    IExecutionService executionService,
    ICancellationStateQuerist cancellationStateQuerist) : IInboxTaskGenerator
{
    /// <summary>
    /// Pending items in FIFO order; IsGenerationOngoing and QueueGeneration touch it without taking
    /// the lock.
    /// </summary>
    private readonly ConcurrentQueue<TaskGenerationQueueItem> _taskGenerationQueue = [];

    /// <summary>
    /// Single permit guarding the ongoing slot and the queue rebuild; SemaphoreSlim is not
    /// reentrant, so no path may wait on it twice.
    /// </summary>
    private readonly SemaphoreSlim _generationLock = new(1, 1);
    
    /// <summary>
    /// Null when idle; set only in TryStartTaskGeneration and cleared only in AfterTasksGenerated.
    /// </summary>
    private OngoingTaskGeneration? _ongoingGeneration;
    
    private ITaskGenerationCompletionHandler? _taskGenerationCompletionHandler;
    
    public async Task QueueGeneration(AppVersionReference inboxAppReference, bool ignoreExpiredIfAllowed)
    {
        // A reference already queued or running is not added again, so a repeated call's
        // ignoreExpiredIfAllowed value has no effect.
        if (IsGenerationOngoing(inboxAppReference)) return;

        var queueItem = new TaskGenerationQueueItem(inboxAppReference, ignoreExpiredIfAllowed);
        _taskGenerationQueue.Enqueue(queueItem);
        // Starts at once if idle; otherwise the item waits until the running generation finishes
        // and pulls it.
        await TryStartTaskGeneration();
    }

    public async Task RemoveFromQueue(HashSet<AppVersionReference> itemsToRemove)
    {
        Task? cancelledTask = null;
        await _generationLock.WaitAsync();
        try
        {
            // Snapshot, clear and re-enqueue keeps the surviving items in their original order.
            var newQueue = _taskGenerationQueue.ToList();
            _taskGenerationQueue.Clear();
            foreach (var queueItem in newQueue.Where(x => !itemsToRemove.Contains(x.InboxAppReference)))
            {
                _taskGenerationQueue.Enqueue(queueItem);
            }

            if ( _ongoingGeneration != null && itemsToRemove.Contains(_ongoingGeneration.InboxAppReference))
            {
                cancelledTask = _ongoingGeneration.OngoingTask;
                // Only signals the token; the run still goes through its handler and
                // AfterTasksGenerated, which needs this lock.
                await _ongoingGeneration.CancellationTokenSource.CancelAsync();
            }
        }
        finally
        {
            _generationLock.Release();
        }

        // Awaited after the release because the cancelled run's AfterTasksGenerated must acquire
        // the lock; once it finishes, the next queued item has been started.
        if (cancelledTask != null) await cancelledTask;
    }

    public bool IsGenerationOngoing(AppVersionReference inboxAppReference)
    {
        if (_taskGenerationQueue.Any(queueItem => queueItem.InboxAppReference == inboxAppReference))
        {
            return true;
        }

        return _ongoingGeneration?.InboxAppReference == inboxAppReference;
    }

    public void SetTaskGenerationCompletionHandler(ITaskGenerationCompletionHandler handler)
    {
        _taskGenerationCompletionHandler = handler;
    }

    private async Task TryStartTaskGeneration()
    {
        await _generationLock.WaitAsync();
        try
        {
            // Returns when busy or when the queue is empty; a finishing run calls back here to
            // continue draining.
            if (_ongoingGeneration != null || !_taskGenerationQueue.TryDequeue(out var nextItem)) return;

            // Kept in the ongoing record so RemoveFromQueue can cancel this run.
            var cancellationTokenSource = cancellationStateQuerist.CreateLinkedTokenSource();
            var ongoingTask = backgroundTaskRunner.RunInBackground(() =>
                GenerateTasksForInbox(nextItem, cancellationTokenSource.Token));
            // Assigned before the lock is released, so a second caller sees the slot taken and
            // does not start another run.
            _ongoingGeneration = new OngoingTaskGeneration(nextItem.InboxAppReference,
                ongoingTask, cancellationTokenSource);
        }
        finally
        {
            _generationLock.Release();
        }
    }

    // -------------------------------
    //  Executing task generator
    // -------------------------------

    private async Task GenerateTasksForInbox(TaskGenerationQueueItem queueItem, CancellationToken cancellationToken)
    {
        Result<IReadOnlyList<InboxTask>, Exception> result;
        try
        {
            var tasks = await executionService.CreateInboxTasks(queueItem.InboxAppReference,
                queueItem.IgnoreExpiredIfAllowed, cancellationToken);
            // Cancellation that arrives after CreateInboxTasks returns still produces an
            // OperationCanceledException, reported as a failure.
            cancellationToken.ThrowIfCancellationRequested();

            result = Result<IReadOnlyList<InboxTask>, Exception>.Success(tasks);
        }
        catch (Exception e)
        {
            // Any exception, cancellation included, becomes the failure case of the result instead
            // of propagating.
            result = (Result<IReadOnlyList<InboxTask>, Exception>)e;
        }

        try
        {
            if (_taskGenerationCompletionHandler != null)
            {
                await _taskGenerationCompletionHandler.OnTaskGenerationCompleted(
                    new TaskGenerationCompletedEvent(queueItem.InboxAppReference, result));
            }
        }
        finally
        {
            // Runs even if the handler throws, so the slot is freed and the queue keeps moving.
            await AfterTasksGenerated();
        }
    }

    private async Task AfterTasksGenerated()
    {
        await _generationLock.WaitAsync();
        try
        {
            _ongoingGeneration = null;
        }
        finally
        {
            _generationLock.Release();
        }

        // Called only after the release above; taking the lock again while holding it would block
        // forever.
        await TryStartTaskGeneration();
    }

    private sealed record OngoingTaskGeneration(
        AppVersionReference InboxAppReference,
        Task OngoingTask,
        CancellationTokenSource CancellationTokenSource);

    private sealed record TaskGenerationQueueItem(
        AppVersionReference InboxAppReference,
        bool IgnoreExpiredIfAllowed);
}
