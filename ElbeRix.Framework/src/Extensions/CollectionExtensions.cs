using System.Collections.Immutable;

namespace ElbeRix.Framework.Extensions;

public static class CollectionExtensions
{
    /// <summary>
    /// The item as a sequence of one.
    /// </summary>
    public static IEnumerable<T> Yield<T>(this T item)
    {
        yield return item;
    }

    /// <summary>
    /// The sequence with the item added at its end.
    /// </summary>
    public static IEnumerable<T> And<T>(this IEnumerable<T> source, T item) => source.Append(item);

    /// <summary>
    /// Replaces count items from start with the new items, in place.
    /// </summary>
    public static void ReplaceRange<T>(this List<T> list, int start, int count, IEnumerable<T> items)
    {
        list.RemoveRange(start, count);
        list.InsertRange(start, items);
    }

    /// <summary>
    /// A new list with count items from start replaced by the new items; the source stays as it is.
    /// </summary>
    public static IReadOnlyList<T> ReplacingRange<T>(this IReadOnlyList<T> list, int start, int count, IEnumerable<T> items) =>
        [.. list.Take(start), .. items, .. list.Skip(start + count)];

    /// <summary>
    /// The dictionary with the key set to the value, whether it was there or not.
    /// </summary>
    public static ImmutableDictionary<TKey, TValue> TryInsertOrUpdate<TKey, TValue>(
        this ImmutableDictionary<TKey, TValue> dictionary, TKey key, TValue value) where TKey : notnull =>
        dictionary.SetItem(key, value);
}
