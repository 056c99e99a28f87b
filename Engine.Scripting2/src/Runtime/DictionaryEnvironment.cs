using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Variables read from a dictionary. With <paramref name="copy"/> the dictionary is copied, so later
/// changes to it are not seen.
/// </summary>
public class DictionaryEnvironment<T>(IReadOnlyDictionary<string, T> values, bool copy = false) : IEnvironment<T>
{
    private readonly IReadOnlyDictionary<string, T> _values = copy ? values.ToDictionary() : values;

    public bool TryRead(string name, [MaybeNullWhen(false)] out T value) => _values.TryGetValue(name, out value);

    public IEnumerator<KeyValuePair<string, T>> GetEnumerator() => _values.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
