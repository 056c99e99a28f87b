namespace ElbeRix.Framework.Util;

/// <summary>
/// Holds a value put into it until one use takes it out.
/// </summary>
public class SingleUse<T>
{
    private IMaybe<T> _value = new None<T>();

    public void Put(T value) => _value = new Some<T>(value);

    /// <summary>
    /// Runs the action on the held value, if any, and lets go of it.
    /// </summary>
    public void Do(Action<T> action)
    {
        var value = _value;
        _value = new None<T>();
        value.IfSome(action);
    }
}
