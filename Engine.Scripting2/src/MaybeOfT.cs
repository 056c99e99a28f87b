/*
 * An optional value stored as a value and a separate flag, so Some(null) or Some(default) is still
 * present, while the default struct is None.
 */
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2;

/// <summary>
/// An optional value; the default is None.
/// </summary>
public readonly struct Maybe<T>
{
    private readonly T _value;
    private readonly bool _isSome;

    internal Maybe(T value)
    {
        _value = value;
        _isSome = true;
    }

    public bool IsNone => !_isSome;

    public bool TryGetValue([MaybeNullWhen(false)] out T value)
    {
        // The value is written out even for None, where it is default(T), so callers must check
        // the result.
        value = _value;
        return _isSome;
    }

    public T Otherwise(T fallback) => _isSome ? _value : fallback;

    /// <summary>
    /// Lets Maybe.None be passed or returned wherever any Maybe&lt;T&gt; is expected.
    /// </summary>
    public static implicit operator Maybe<T>(Maybe.NoneMarker _) => default;
}
