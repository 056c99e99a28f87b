namespace ElbeRix.Framework.Util;

/// <summary>
/// An optional value: either some value or none. The operations on it are in
/// <see cref="MaybeExtensions"/>.
/// </summary>
public interface IMaybe<out T>
{
    TResult Match<TResult>(Func<T, TResult> some, Func<TResult> none);
}
