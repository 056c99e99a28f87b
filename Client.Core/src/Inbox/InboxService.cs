/*
 * Keeps a per-app-version inbox of generated tasks current and tells registered listeners about
 * each state change. A refresh request passes a staleness check, clears the stored tasks and
 * queues generation; the generator later calls back with success or failure, and the result is
 * either written to storage or cached as an error before subscribers are notified. Status queries
 * rebuild the same picture from the generator's ongoing flag, the cached errors and storage,
 * laying running tasks over stored ones by key. App removals, version updates and finished
 * preloads for inbox apps drop queued work and stored tasks for the affected versions, and a
 * finished preload also starts a new refresh once its resources are ready.
 */
using Client.Core.Applications;
using Client.Core.Error;
using Client.Core.Storage;
using Client.Glossary;
using System;
using Telemetry;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Client.Core.Inbox;

public sealed class InboxService : IInboxService, ITaskGenerationCompletionHandler, IAppChangesListener, IDisposable
{
    /// <summary>
    /// Compared with a strict greater-than in IsInboxTasksOutdated, so tasks exactly one minute old
    /// still count as fresh.
    /// </summary>
    public static TimeSpan PreviewRefreshInterval { get; } = TimeSpan.FromMinutes(1);

    public static TimeSpan OpenInboxRefreshInterval { get; } = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Holds the last failure per app version; it is set on error, removed on the next success, and
    /// while present it outranks stored tasks in GetCurrentInboxStatus.
    /// </summary>
    private readonly ConcurrentDictionary<AppVersionReference, InboxTaskGenerationError> _generationErrors = new();
    private readonly HashSet<IInboxTaskUpdatesListener> _subscribers = [];
    /// <summary>
    /// Binary semaphore guarding _subscribers, since HashSet is not thread-safe; a semaphore is
    /// used instead of a lock so NotifySubscribers can await it.
    /// </summary>
    private readonly SemaphoreSlim _subscriberSemaphore = new(1, 1);

    private readonly IInboxStorageReader _inboxStorageReader;
    private readonly IInboxStorageWriter _inboxStorageWriter;
    private readonly IInboxTaskGenerator _inboxTaskGenerator;
    private readonly TimeProvider _timeProvider;
    private readonly IReloadService _reloadService;
    private readonly IPreloadService _preloadService;
    private readonly IBackgroundTaskRunner _backgroundTaskRunner;

    public InboxService(
        IInboxTaskGenerator inboxTaskGenerator,  
        IInboxStorageReader inboxStorageReader, 
        IInboxStorageWriter inboxStorageWriter, 
        TimeProvider timeProvider,
        IReloadService reloadService,
        IPreloadService preloadService,
        IBackgroundTaskRunner backgroundTaskRunner)
    {
        _inboxStorageReader = inboxStorageReader;
        _inboxStorageWriter = inboxStorageWriter;
        _inboxTaskGenerator = inboxTaskGenerator;
        _timeProvider = timeProvider;
        _reloadService = reloadService;
        _preloadService = preloadService;
        _backgroundTaskRunner = backgroundTaskRunner;
        
        // Routes the generator's results to OnTaskGenerationCompleted; Dispose sets the handler
        // back to null.
        _inboxTaskGenerator.SetTaskGenerationCompletionHandler(this);
        _reloadService.SubscribeToAppChanges(this);

        // Required to update inbox tasks on app changes
        _preloadService.OnPreloadAppProcessCompleted += OnPreloadResourceUpdated;
    }
    
    /// <inheritdoc />
    public async Task RefreshInboxTasks(
        AppVersionReference inboxAppReference,
        InboxTaskRefreshContext context,
        bool ignoreExpiredIfAllowed)
    {
        if (_inboxTaskGenerator.IsGenerationOngoing(inboxAppReference))
        {
            // De-duplicate requests if generation is already running
            return;
        }

        // Returns early only when a refresh timestamp exists and is still fresh for the context;
        // with no timestamp, generation always proceeds. Example: ShowPreview with the last
        // refresh 90 seconds ago gives 90s > 60s, so the tasks are outdated and regenerated.
        if ((await _inboxStorageReader.GetLatestRefreshed(inboxAppReference)).TryGetValue(out var latestFetched) && 
            !IsInboxTasksOutdated(latestFetched, context))
        {
            return;
        }

        // Clears this version's stored tasks first; the new list is written only in
        // OnTaskGenerationSuccess.
        await _inboxStorageWriter.ClearForVersion(inboxAppReference);
        await _inboxTaskGenerator.QueueGeneration(inboxAppReference, ignoreExpiredIfAllowed);
        await NotifySubscribers(new TasksGenerationInProgressEvent(inboxAppReference));
    }

    /// <inheritdoc/>
    public async Task<InboxStatusUpdateEvent> GetCurrentInboxStatus(AppVersionReference inboxAppReference)
    {
        // The order of checks sets the priority: ongoing generation, then the cached error, then
        // stored and running tasks.
        if (_inboxTaskGenerator.IsGenerationOngoing(inboxAppReference))
        {
            return new TasksGenerationInProgressEvent(inboxAppReference);
        }

        // Running tasks are looked up by app id alone, so they are included whichever version is
        // asked about.
        var runningTasks = (await _inboxStorageReader.GetRunningTasks(inboxAppReference.AppId)).Select(x => x.Metadata).ToList();
        
        if (_generationErrors.TryGetValue(inboxAppReference, out var error))
        {
            return new TaskGenerationFailedEvent(inboxAppReference, error, runningTasks);
        }

        var existingTasks = await _inboxStorageReader.GetTasks(inboxAppReference);

        if (existingTasks.IsNone() && runningTasks.Count == 0)
        {
            return new TasksNotGeneratedEvent(inboxAppReference);
        }
        
        // A missing stored list is treated as empty, so running tasks alone still produce an
        // update event.
        var allTasks = MergeExistingWithRunningTasks(existingTasks.Otherwise([]), runningTasks);
        
        return new TasksUpdatedEvent(inboxAppReference, allTasks.ToList());
    }

    /// <inheritdoc/>
    public void SubscribeToInboxTaskChanges(IInboxTaskUpdatesListener listener)
    {
        _subscriberSemaphore.Wait();

        try
        {
            _subscribers.Add(listener);
        }
        finally
        {
            _subscriberSemaphore.Release();
        }
    }

    /// <inheritdoc/>
    public void UnsubscribeToInboxTaskChanges(IInboxTaskUpdatesListener listener)
    {
        _subscriberSemaphore.Wait();

        try
        {
            _subscribers.Remove(listener);
        }
        finally
        {
            _subscriberSemaphore.Release();
        }
    }

    /// <inheritdoc />
    public async Task<IMaybe<ExecutionId>> GetExecutionIdForTask(AppId appId, string key)
    {
        return (await _inboxStorageReader.GetRunningTasks(appId))
            .FirstOrNone(x => x.Metadata.Key == key)
            .Select(x => x.ExecutionId);
    }

    /// <summary>
    /// Listeners are called synchronously while the semaphore is held, and SemaphoreSlim is not
    /// reentrant. A listener must therefore not call Subscribe or Unsubscribe from inside
    /// OnInboxStatusUpdated, because Wait would block.
    /// </summary>
    private async Task NotifySubscribers(InboxStatusUpdateEvent updateEvent)
    {
        await _subscriberSemaphore.WaitAsync();
        
        try
        {
            foreach (var listener in _subscribers)
            {
                listener.OnInboxStatusUpdated(updateEvent);
            }
        }
        finally
        {
            _subscriberSemaphore.Release();
        }
    }

    /// <summary>
    /// A running task replaces the existing task with the same key and keeps its position; running
    /// tasks left unmatched are appended. Example: existing A,B and running B',C give A,B',C.
    /// ToDictionary throws if two running tasks share a key.
    /// </summary>
    private static IEnumerable<InboxTaskMetadata> MergeExistingWithRunningTasks(
        IEnumerable<InboxTaskMetadata> existingTasks,
        IEnumerable<InboxTaskMetadata> runningTasks)
    {
        var runningTasksByTaskId = runningTasks.ToDictionary(x => x.Key);

        foreach (var existingTask in existingTasks)
        {
            if (runningTasksByTaskId.Remove(existingTask.Key, out var newTask))
            {
                yield return newTask;
            }
            else
            {
                yield return existingTask;
            }
        }

        foreach (var newTask in runningTasksByTaskId.Values)
        {
            yield return newTask;
        }
    }

    /// <summary>
    /// The last three contexts always count as outdated, so they bypass the timestamp. Undefined
    /// enum values throw, and the exception propagates out of RefreshInboxTasks.
    /// </summary>
    private bool IsInboxTasksOutdated(DateTimeOffset lastUpdated, InboxTaskRefreshContext context)
    {
        return context switch
        {
            InboxTaskRefreshContext.ShowPreview => (_timeProvider.GetLocalNow() - lastUpdated) > PreviewRefreshInterval,
            InboxTaskRefreshContext.OpenedInbox => (_timeProvider.GetLocalNow() - lastUpdated) > OpenInboxRefreshInterval,
            InboxTaskRefreshContext.ManualRefresh => true,
            InboxTaskRefreshContext.TaskCompleted => true,
            InboxTaskRefreshContext.NewPreloadData => true,
            _ => throw new ArgumentOutOfRangeException(nameof(context), context, null)
        };
    }

    /// <inheritdoc/>
    public async Task OnTaskGenerationCompleted(TaskGenerationCompletedEvent completedEvent)
    {
        // Exceptions thrown on the success path, for example by the storage write or by listeners,
        // are turned into a generation error instead of reaching the generator.
        if (completedEvent.Result.TryGetSuccessOrFailure(out var generatedTasks, out var exception))
        {
            try
            {
                await OnTaskGenerationSuccess(completedEvent.InboxAppReference, generatedTasks);
            }
            catch (Exception e)
            {
                await OnTaskGenerationError(completedEvent.InboxAppReference, e);
            }
        }
        else
        {
            await OnTaskGenerationError(completedEvent.InboxAppReference, exception);
        }
    }
    
    private async Task OnTaskGenerationSuccess(AppVersionReference inboxAppReference, IReadOnlyList<InboxTask> generatedTasks)
    {
        _generationErrors.TryRemove(inboxAppReference, out _); // Generation successfully ran, remove potentially cached error
        
        var treasurer = await _inboxStorageWriter.CreateInboxTaskTreasurer(inboxAppReference);

        // The refresh timestamp written here is what RefreshInboxTasks later compares against the
        // refresh intervals.
        await _inboxStorageWriter.WriteTasks(
            inboxAppReference: inboxAppReference,
            latestRefresh: _timeProvider.GetLocalNow(),
            tasks: generatedTasks,
            treasurer: treasurer);
        
        var runningTasks = await _inboxStorageReader.GetRunningTasks(inboxAppReference.AppId);

        // Merges the freshly generated tasks directly, without reading them back from storage.
        var mergedResults = MergeExistingWithRunningTasks(generatedTasks.Select(x => x.Metadata), runningTasks.Select(x => x.Metadata)).ToList();

        await NotifySubscribers(new TasksUpdatedEvent(inboxAppReference, mergedResults));
    }

    private async Task OnTaskGenerationError(AppVersionReference inboxAppReference, Exception exception)
    {
        // ResourceExpiredException maps to the cacheable variant only when IsIgnorable is set; any
        // unlisted exception type becomes Unknown.
        var error = exception switch
        {
            PreloadResourceNotDownloadedException => InboxTaskGenerationError.MissingPreloadData,
            AppDependenciesIsDownloadingException => InboxTaskGenerationError.PreloadDataDownloading,
            ResourceExpiredException e => e.IsIgnorable ? InboxTaskGenerationError.ExpiredPreloadDataCacheable : InboxTaskGenerationError.ExpiredPreloadData,
            _ => InboxTaskGenerationError.Unknown
        };

        // Overwrites any earlier error for this version, so only the latest failure is kept.
        _generationErrors.AddOrUpdate(inboxAppReference, error, (_, _) => error);
        
        var runningTasks = await _inboxStorageReader.GetRunningTasks(inboxAppReference.AppId);

        await NotifySubscribers(new TaskGenerationFailedEvent(
            inboxAppReference,
            error,
            runningTasks.Select(x => x.Metadata).ToList()));
    }

    /// <inheritdoc/>
    public async Task OnAppsChanged(AppChanges appChanges)
    {
        // Updated apps contribute only their old version; the set removes duplicates before the
        // queue removal and clearing.
        var outdatedApps = appChanges.RemovedApps
            .Concat(appChanges.UpdatedApps.Select(x => x.OldVersion))
            .Select(x => new AppVersionReference(x.AppId, x.VersionId))
            .ToHashSet();

        // Remove outdated danglers from the queue first
        await _inboxTaskGenerator.RemoveFromQueue(outdatedApps);

        // Clears each version in turn, awaiting each one, after the queue entries are gone.
        foreach (var outdatedApp in outdatedApps)
        {
            await _inboxStorageWriter.ClearForVersion(outdatedApp);
        }
    }

    private void OnPreloadResourceUpdated(object? sender, App? changedApp)
    {
        // Ignores a null app and apps that are not the inbox.
        if (changedApp is not { IsInbox: true })
        {
            return;
        }

        var inboxAppReference = new AppVersionReference(changedApp.AppId, changedApp.VersionId);

        // The event handler is synchronous, so the async work is handed to the background runner
        // rather than awaited here.
        _backgroundTaskRunner.FireAndForget(async () =>
        {
            // Drops any queued generation and the stored tasks before checking readiness. If the
            // preload resources are not all ready, the inbox stays cleared until a later refresh.
            // NewPreloadData forces the staleness check to pass, but RefreshInboxTasks still
            // returns early if a generation is ongoing.
            await _inboxTaskGenerator.RemoveFromQueue([inboxAppReference]);
            await _inboxStorageWriter.ClearForVersion(inboxAppReference);

            if (await _preloadService.AreAllPreloadResourcesReadyForApp(inboxAppReference))
            {
                await RefreshInboxTasks(inboxAppReference, InboxTaskRefreshContext.NewPreloadData, ignoreExpiredIfAllowed: false);
            }
        });
    }

    /// <summary>
    /// Reverses the three registrations made in the constructor.
    /// </summary>
    public void Dispose()
    {
        // Unsubscribe events
        _preloadService.OnPreloadAppProcessCompleted -= OnPreloadResourceUpdated;
        _reloadService.UnsubscribeToAppChanges(this);
        _inboxTaskGenerator.SetTaskGenerationCompletionHandler(null);
    }
}
