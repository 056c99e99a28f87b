using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// One variable over an outer environment, hiding an outer variable of the same name.
/// </summary>
internal sealed class BoundEnvironment<T>(string name, T value, IEnvironment<T> outer) : IEnvironment<T>
{
    public bool TryRead(string variable, [MaybeNullWhen(false)] out T result)
    {
        if (variable != name)
            return outer.TryRead(variable, out result);
        result = value;
        return true;
    }

    public IEnumerator<KeyValuePair<string, T>> GetEnumerator() =>
        outer.Where(v => v.Key != name).Append(new(name, value)).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
