namespace ElbeRix.Framework.Util;

public static class DictionaryExtensions
{
    /// <summary>
    /// The value of the key, made and added first when the key is missing.
    /// </summary>
    public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> create)
    {
        if (!dictionary.TryGetValue(key, out var value))
        {
            value = create();
            dictionary.Add(key, value);
        }

        return value;
    }
}
