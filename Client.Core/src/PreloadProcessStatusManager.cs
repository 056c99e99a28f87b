/*
 * Tracks which preload references are being processed and the latest failure of each, guarding
 * both collections with one lock. StartProcess and CompleteProcess form a pair. The first marks a
 * reference as pending and raises OnPreloadProcessChanged with true. The second records or clears
 * the failure, drops the pending mark and raises the event with false. Handlers run while the lock
 * is held.
 */
using System.Collections.Concurrent;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class PreloadProcessStatusManager : IPreloadProcessStatusManager
{
    private readonly Lock _lock = new();

    /// <summary>
    /// Holds each reference at most once, which lets StartProcess return false for a second start
    /// of a reference that is already pending.
    /// </summary>
    private readonly HashSet<PreloadReference> _pendingProcessByReference = new();

    private readonly ConcurrentDictionary<PreloadReference, Exception> _latestFailures = new();
    
    public event EventHandler<PreloadProcessChangedEventArgs> OnPreloadProcessChanged;
    
    public bool StartProcess(App app, PreloadReference reference)
    {
        using (_lock.EnterScope())
        {
            var added = _pendingProcessByReference.Add(reference);
            if (added)
            {
                OnPreloadProcessChanged?.Invoke(this, new PreloadProcessChangedEventArgs(app, reference, true));
            }

            return added;
        }
    }

    public void CompleteProcess(App app, PreloadReference reference, IMaybe<Exception> error)
    {
        using (_lock.EnterScope())
        {
            // Completions for references that are not pending, for example after Reset, record no
            // failure and raise no event.
            if (!_pendingProcessByReference.Contains(reference))
            {
                return;
            }

            // A success clears any earlier failure, so only the outcome of the most recent run is
            // kept.
            if (error.TryGetValue(out var ex))
            {
                _latestFailures[reference] = ex;
            }
            else
            {
                _latestFailures.TryRemove(reference, out _);
            }
            
            _pendingProcessByReference.Remove(reference);
            OnPreloadProcessChanged?.Invoke(this, new PreloadProcessChangedEventArgs(app, reference, false));
        }
    }

    public bool IsProcessingForReference(PreloadReference reference)
    {
        using (_lock.EnterScope())
        {
            return _pendingProcessByReference.Contains(reference);
        }
    }

    public IMaybe<Exception> TryGetFailureOfReference(PreloadReference reference)
    {
        using (_lock.EnterScope())
        {
            if (_latestFailures.TryGetValue(reference, out var ex))
            {
                return ex.ToSome();
            }

            return new None<Exception>();
        }
    }

    public void RemoveStaleFailures(HashSet<PreloadReference> keepReferences)
    {
        using (_lock.EnterScope())
        {
            // Takes a snapshot of the keys, then drops every failure whose reference is not in
            // keepReferences.
            foreach (var key in _latestFailures.Keys.Where(key => !keepReferences.Contains(key)).ToList())
            {
                _latestFailures.Remove(key, out _);
            }
        }
    }

    public bool IsProcessingAny()
    {
        return _pendingProcessByReference.Count != 0;
    }

    public bool HasAnyFailures()
    {
        return !_latestFailures.IsEmpty;
    }

    public void Reset()
    {
        using (_lock.EnterScope())
        {
            // Clears both collections without raising OnPreloadProcessChanged.
            _pendingProcessByReference.Clear();
            _latestFailures.Clear();
        }
    }
}
