namespace ElbeRix.Flow.Engine.Runtime.State;

/// <summary>
/// Keeps the triggers of one resting state running; starting those of another stops them.
/// </summary>
public sealed class TriggerContainer<TKey>
{
    private readonly Lock _lock = new();
    private (TKey Key, IReadOnlyList<IDisposable> Triggers)? _running;

    public void Run(TKey key, Func<IReadOnlyList<IDisposable>> start)
    {
        lock (_lock)
        {
            if (_running is { } running && EqualityComparer<TKey>.Default.Equals(running.Key, key))
                return;
            foreach (var trigger in _running?.Triggers ?? [])
                trigger.Dispose();
            _running = (key, start());
        }
    }
}
