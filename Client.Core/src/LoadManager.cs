/*
 * Tracks in-flight asynchronous loads per id and reports each completion. StartDownloading runs
 * the delegate, stores its task and chains DownloadCompleted, which drops the task, stamps the
 * time and passes the outcome to three single-callback subscriber slots, each replaced by a new
 * subscription. Refresh checks both maps so an id isn't loaded while running or before its per-id
 * max age passes; Reset wipes all state.
 */
using System.Collections.Concurrent;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class LoadManager<TId> : IResetLoadManager, IReadOnlyLoadManager<TId>
{
    private readonly Func<TId, TimeSpan> _getMaxAge;
    private readonly TimeProvider _timeProvider;

    public LoadManager(Func<TId, TimeSpan> getMaxAge, TimeProvider timeProvider)
    {
        _getMaxAge = getMaxAge;
        _timeProvider = timeProvider;
    }

    private readonly ConcurrentDictionary<TId, Task> _downloads = new();
    /// <summary>
    /// Stamped on success, failure and cancellation alike, so a failed load also blocks Refresh
    /// until its max age passes.
    /// </summary>
    private readonly ConcurrentDictionary<TId, DateTimeOffset> _downloadTimeStamps = new();

    private IMaybe<Action<TId, IMaybe<Exception>>> _allDownloadChangesSubscriber = Actually.No<Action<TId, IMaybe<Exception>>>();
    private IMaybe<(TId id, Action<IMaybe<Exception>> callback)> _specificDownloadStatusChangedSubscriber = Actually.No<(TId id, Action<IMaybe<Exception>> callback)>();
    private IMaybe<Action<bool>> _anyDownloadFinishedSubscriber = Actually.No<Action<bool>>();
    private readonly Lock _lock = new();

    public void StartDownloading(TId id, Func<TId, Task> download)
    {
        var task = download(id);
        // If the id is already present, the earlier task stays stored and this task's completion
        // later finds no matching pair, so it notifies nobody.
        _downloads.TryAdd(id, task);
        task.ContinueWith(t => DownloadCompleted(id, t));
    }

    public void SubscribeToAllDownloadStatusChanges(Action<TId, IMaybe<Exception>> callback)
    {
        using var _ = _lock.EnterScope();
        _allDownloadChangesSubscriber = callback.ToMaybe();
    }

    public void SubscribeToDownloadStatusChanged(TId id, Action<IMaybe<Exception>> callback)
    {
        using var _ = _lock.EnterScope();
        _specificDownloadStatusChangedSubscriber = (id, callback).ToSome();
    }

    public void UnsubscribeToDownloadStatusChanged(TId id)
    {
        using var _ = _lock.EnterScope();
        // Clears the slot only when it belongs to this id; a subscription for another id stays.
        if (_specificDownloadStatusChangedSubscriber.SelectOrFalse(x => x.id.Equals(id)))
        {
            _specificDownloadStatusChangedSubscriber = new None<(TId id, Action<IMaybe<Exception>> callback)>();
        }
    }

    public void SubscribeToHasFinishedDownloading(Action<bool> callback)
    {
        using var _ = _lock.EnterScope();
        _anyDownloadFinishedSubscriber = callback.ToSome();
    }

    public void Refresh(TId id, Func<TId, Task> download)
    {
        using var _ = _lock.EnterScope();
        // Checked under the lock so concurrent Refresh calls can't both pass the check and start
        // the same id.
        if (_downloads.ContainsKey(id) || IsRecentlyDownloaded(id))
        {
            return;
        }

        StartDownloading(id, download);
    }

    public bool IsDownloading(TId id)
    {
        return _downloads.ContainsKey(id);
    }

    public bool IsDownloading()
    {
        return !_downloads.IsEmpty;
    }

    private bool IsRecentlyDownloaded(TId id)
    {
        var contains = _downloadTimeStamps.TryGetValue(id, out var timeStamp);
        if (!contains)
        {
            return false;
        }

        var timeSpan = _timeProvider.GetLocalNow().Subtract(timeStamp);
        var maxAge = _getMaxAge(id);
        // Example: max age 5 minutes and a stamp 3 minutes old gives true, so Refresh skips; at
        // exactly 5 minutes the comparison is false and a new load starts.
        return timeSpan < maxAge;
    }

    private void DownloadCompleted(TId id, Task? task)
    {
        if (task is null || task.IsCompletedSuccessfully || task.IsFaulted || task.IsCanceled)
        {
            using var _ = _lock.EnterScope();
            // Removing by id and task together means only the task still stored for the id
            // completes the entry; after Reset the removal fails and nothing is stamped or
            // notified.
            var isRemoved = task is null
                ? _downloads.TryRemove(id, out var _)
                : _downloads.TryRemove(new KeyValuePair<TId, Task>(id, task));
            if (!isRemoved)
            {
                return;
            }

            _downloadTimeStamps[id] = _timeProvider.GetLocalNow();
            // Success gives null, mapped to No below; a fault passes the task's
            // AggregateException; cancellation is reported as an AggregateException wrapping
            // TaskCanceledException.
            IMaybe<Exception>? exception = !task!.IsCanceled ? task.Exception?.ToSome() : 
                new AggregateException(new TaskCanceledException("Download is cancelled")).ToSome();
            if (_allDownloadChangesSubscriber.TryGetValue(out var subscriber))
            {
                subscriber(id, exception ?? Actually.No<Exception>());
            }
            
            if(_specificDownloadStatusChangedSubscriber.TryGetValue(out var idCallback) && idCallback.id.Equals(id))
            {
                idCallback.callback(exception ?? Actually.No<Exception>());
            }

            if(_anyDownloadFinishedSubscriber.TryGetValue(out var callback))
            {
                // True while other ids are still loading, false when this was the last one.
                callback(IsDownloading());
            }
        }
    }

    /// <summary>
    /// Running tasks keep going but, finding their entries gone, raise no callbacks.
    /// </summary>
    public ValueTask Reset()
    {
        using var _ = _lock.EnterScope();
        _allDownloadChangesSubscriber = Actually.No<Action<TId, IMaybe<Exception>>>();
        _specificDownloadStatusChangedSubscriber = Actually.No<(TId id, Action<IMaybe<Exception>> callback)>();
        _anyDownloadFinishedSubscriber = Actually.No<Action<bool>>();
        _downloads.Clear();
        _downloadTimeStamps.Clear();
        return ValueTask.CompletedTask;
    }
}
