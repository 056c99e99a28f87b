/*
 * Index search, removal of equal items, and an async projection that ignores cancellation.
 */
namespace ElbeRix.Framework.Util;

public static class EnumerableExtensions
{
    /// <summary>
    /// The index of the first item that matches, or -1.
    /// </summary>
    public static int FirstIndexWhere<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        // Counts positions as it walks and stops at the first match; -1 comes only after the whole
        // source has been read.
        var index = 0;
        foreach (var item in source)
        {
            if (predicate(item))
                return index;
            index++;
        }

        return -1;
    }

    /// <summary>
    /// Uses the default equality comparer and drops every equal item, not only the first.
    /// </summary>
    public static IEnumerable<T> ExceptElement<T>(this IEnumerable<T> source, T element) =>
        source.Where(item => !EqualityComparer<T>.Default.Equals(item, element));

    /// <summary>
    /// Picks the selector overload that takes a cancellation token and discards the token.
    /// </summary>
    public static IAsyncEnumerable<TResult> SelectAwaitWithoutCancellation<T, TResult>(this IAsyncEnumerable<T> source,
        Func<T, ValueTask<TResult>> selector) => source.Select((T item, CancellationToken _) => selector(item));
}
