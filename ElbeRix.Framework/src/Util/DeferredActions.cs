namespace ElbeRix.Framework.Util;

/// <summary>
/// Actions that need a value which comes later: they run at once after Initialize, and before it
/// they wait and run in order when it comes.
/// </summary>
public class DeferredActions<T>
{
    private readonly List<Action<T>> _pending = [];
    private IMaybe<T> _value = new None<T>();

    public void Initialize(T value)
    {
        _value = new Some<T>(value);
        foreach (var action in _pending)
            action(value);
        _pending.Clear();
    }

    public void Run(Action<T> action)
    {
        if (_value.TryGetValue(out var value))
            action(value);
        else
            _pending.Add(action);
    }
}
