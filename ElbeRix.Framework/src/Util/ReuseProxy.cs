namespace ElbeRix.Framework.Util;

/// <summary>
/// Keeps one value with the key it was made or put for, and hands it out again while the same key
/// is asked for. A value for another key replaces it; with shouldDisposeOfOldValue, the value it
/// replaces or clears is disposed.
/// </summary>
public class ReuseProxy<TKey, TValue>(bool shouldDisposeOfOldValue)
{
    private readonly Lock _lock = new();
    private IMaybe<(TKey Key, TValue Value)> _held = new None<(TKey, TValue)>();

    public TValue Get(TKey key, Func<TKey, TValue> create)
    {
        lock (_lock)
        {
            if (Get(key).TryGetValue(out var value))
                return value;

            value = create(key);
            Put(key, value);
            return value;
        }
    }

    /// <summary>
    /// The value held for this key, or none.
    /// </summary>
    public IMaybe<TValue> Get(TKey key)
    {
        lock (_lock)
        {
            return _held.Bind(held => EqualityComparer<TKey>.Default.Equals(held.Key, key)
                ? new Some<TValue>(held.Value)
                : Actually.No<TValue>());
        }
    }

    public void Put(TKey key, TValue value)
    {
        lock (_lock)
        {
            ForceClear();
            _held = new Some<(TKey, TValue)>((key, value));
        }
    }

    /// <summary>
    /// Lets go of the value only when it is held for this key.
    /// </summary>
    public void Clear(TKey key)
    {
        lock (_lock)
        {
            if (Get(key).IsSome())
                ForceClear();
        }
    }

    /// <summary>
    /// Lets go of the value, whatever its key.
    /// </summary>
    public void ForceClear()
    {
        lock (_lock)
        {
            if (shouldDisposeOfOldValue && _held.TryGetValue(out var held))
                (held.Value as IDisposable)?.Dispose();
            _held = new None<(TKey, TValue)>();
        }
    }
}
