/*
 * Builds the operations on IMaybe from its single Match method. TryGetValue turns a match into a
 * flag and a value. IsSome, IsNone, IfSome, Switch and ValueEquals go through TryGetValue, while
 * Otherwise, Select, Bind and the OrFalse and OrEmpty helpers call Match directly. The creation
 * helpers turn plain values, nullables, strings and sequence searches into Some or None.
 */
using System.Diagnostics.CodeAnalysis;

namespace ElbeRix.Framework.Util;

public static class MaybeExtensions
{
    public static bool TryGetValue<T>(this IMaybe<T> maybe, [MaybeNullWhen(false)] out T value)
    {
        (var isSome, value) = maybe.Match(v => (true, v), () => (false, default(T)!));
        return isSome;
    }

    public static bool IsSome<T>(this IMaybe<T> maybe) => maybe.TryGetValue(out _);

    public static bool IsNone<T>(this IMaybe<T> maybe) => !maybe.TryGetValue(out _);

    /// <summary>
    /// True when there is no value; otherwise false with the value set.
    /// </summary>
    public static bool IsNone<T>(this IMaybe<T> maybe, [MaybeNullWhen(true)] out T value) => !maybe.TryGetValue(out value);

    /// <summary>
    /// The caller evaluates this fallback even when a value is present; the Func overload below
    /// calls it only on none.
    /// </summary>
    public static T Otherwise<T>(this IMaybe<T> maybe, T fallback) => maybe.Match(v => v, () => fallback);

    public static T Otherwise<T>(this IMaybe<T> maybe, Func<T> fallback) => maybe.Match(v => v, fallback);

    public static IEnumerable<T> OtherwiseEmpty<T>(this IMaybe<IEnumerable<T>> maybe) => maybe.Otherwise([]);

    /// <summary>
    /// The selector runs only for some, and its result is wrapped in Some even when it is null.
    /// </summary>
    public static IMaybe<TResult> Select<T, TResult>(this IMaybe<T> maybe, Func<T, TResult> selector) =>
        maybe.Match<IMaybe<TResult>>(v => new Some<TResult>(selector(v)), () => new None<TResult>());

    /// <summary>
    /// The binder's maybe is returned as it is, so a step can turn some into none.
    /// </summary>
    public static IMaybe<TResult> Bind<T, TResult>(this IMaybe<T> maybe, Func<T, IMaybe<TResult>> binder) =>
        maybe.Match(binder, () => new None<TResult>());

    public static bool SelectOrFalse<T>(this IMaybe<T> maybe, Func<T, bool> selector) => maybe.Match(selector, () => false);

    public static string SelectOrEmpty<T>(this IMaybe<T> maybe, Func<T, string> selector) => maybe.Match(selector, () => string.Empty);

    public static void IfSome<T>(this IMaybe<T> maybe, Action<T> action)
    {
        if (maybe.TryGetValue(out var value))
            action(value);
    }

    public static void Switch<T>(this IMaybe<T> maybe, Action<T> some, Action none)
    {
        if (maybe.TryGetValue(out var value))
            some(value);
        else
            none();
    }

    /// <summary>
    /// True when both are none, or both hold equal values.
    /// </summary>
    public static bool ValueEquals<T>(this IMaybe<T> maybe, IMaybe<T> other) =>
        maybe.TryGetValue(out var value)
            ? other.TryGetValue(out var otherValue) && EqualityComparer<T>.Default.Equals(value, otherValue)
            : other.IsNone();

    /// <summary>
    /// Wraps even a null value in Some; ToMaybe is the helper that treats null as none.
    /// </summary>
    public static IMaybe<T> ToSome<T>(this T value) => new Some<T>(value);

    /// <summary>
    /// Some for a value, none for null.
    /// </summary>
    public static IMaybe<T> ToMaybe<T>(this T? value) => value is null ? new None<T>() : new Some<T>(value);

    /// <summary>
    /// For nullable structs, HasValue decides the case through Actually.FromNullable.
    /// </summary>
    public static IMaybe<T> ToMaybe<T>(this T? value) where T : struct => Actually.FromNullable(value);

    /// <summary>
    /// An empty string counts as none, as null does.
    /// </summary>
    public static IMaybe<string> ToMaybeIfNotEmpty(this string? value) =>
        string.IsNullOrEmpty(value) ? new None<string>() : new Some<string>(value);

    public static IMaybe<T> FirstOrNone<T>(this IEnumerable<T> source) => source.FirstOrNone(_ => true);

    /// <summary>
    /// Stops at the first match, so later items are not read; the overload without a predicate
    /// passes one that accepts anything.
    /// </summary>
    public static IMaybe<T> FirstOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        foreach (var item in source)
        {
            if (predicate(item))
                return new Some<T>(item);
        }

        return new None<T>();
    }

    /// <summary>
    /// Turns FirstIndexWhere's -1 into none: for ["a","b"], a match on "b" gives Some(1), and no
    /// match gives none.
    /// </summary>
    public static IMaybe<int> FirstIndexOrNone<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        var index = source.FirstIndexWhere(predicate);
        return index < 0 ? new None<int>() : new Some<int>(index);
    }
}
