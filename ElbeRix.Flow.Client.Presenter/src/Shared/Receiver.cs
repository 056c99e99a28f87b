namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Passes each published event on to everyone subscribed at the time.
/// </summary>
public interface ISubscriber
{
    void Subscribe(Action listener);
    void Unsubscribe(Action listener);
}

public class Receiver : ISubscriber
{
    private readonly List<Action> _listeners = [];

    public void Subscribe(Action listener)
    {
        lock (_listeners) _listeners.Add(listener);
    }

    public void Unsubscribe(Action listener)
    {
        lock (_listeners) _listeners.Remove(listener);
    }

    public void Publish()
    {
        Action[] listeners;
        lock (_listeners) listeners = [.. _listeners];
        foreach (var listener in listeners) listener();
    }
}

/// <summary>
/// A receiver that does not keep its listeners' owners alive: a listener whose owner was
/// collected is dropped.
/// </summary>
public class WeakReceiver : ISubscriber
{
    private readonly List<WeakReference<Action>> _listeners = [];

    public void Subscribe(Action listener)
    {
        lock (_listeners) _listeners.Add(new WeakReference<Action>(listener));
    }

    public void Unsubscribe(Action listener)
    {
        lock (_listeners) _listeners.RemoveAll(r => !r.TryGetTarget(out var l) || l == listener);
    }

    public void Publish()
    {
        List<Action> alive = [];
        lock (_listeners)
        {
            _listeners.RemoveAll(r => !r.TryGetTarget(out _));
            foreach (var r in _listeners)
                if (r.TryGetTarget(out var l)) alive.Add(l);
        }
        foreach (var listener in alive) listener();
    }
}

/// <summary>
/// Passes each published value on to everyone subscribed at the time.
/// </summary>
public class Receiver<T>
{
    private readonly List<Action<T>> _listeners = [];

    public void Subscribe(Action<T> listener)
    {
        lock (_listeners) _listeners.Add(listener);
    }

    public void Publish(T value)
    {
        Action<T>[] listeners;
        lock (_listeners) listeners = [.. _listeners];
        foreach (var listener in listeners) listener(value);
    }
}

public class Receiver<T1, T2>
{
    private readonly Receiver<(T1, T2)> _pairs = new();

    public void Subscribe(Action<T1, T2> listener) => _pairs.Subscribe(pair => listener(pair.Item1, pair.Item2));

    public void Publish(T1 first, T2 second) => _pairs.Publish((first, second));
}
