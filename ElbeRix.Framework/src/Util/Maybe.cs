namespace ElbeRix.Framework.Util;

/// <summary>
/// Holds a value when built with one, and none when built without. A plain value converts to it.
/// </summary>
public class Maybe<T> : IMaybe<T>
{
    private readonly bool _hasValue;
    private readonly T _value = default!;

    public Maybe()
    {
    }

    public Maybe(T value)
    {
        _hasValue = true;
        _value = value;
    }

    public TResult Match<TResult>(Func<T, TResult> some, Func<TResult> none) => _hasValue ? some(_value) : none();

    public static IMaybe<T> Some(T value) => new Some<T>(value);

    public static IMaybe<T> None() => new None<T>();

    public static implicit operator Maybe<T>(T value) => new(value);
}
