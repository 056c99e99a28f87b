/*
 * An environment with no variables, shared as one instance per T: every lookup fails and
 * enumeration yields nothing.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime;

public sealed class EmptyEnvironment<T> : IEnvironment<T>
{
    public static EmptyEnvironment<T> Instance { get; } = new();

    /// <summary>
    /// Private, so Instance is the only object of each closed type.
    /// </summary>
    private EmptyEnvironment()
    {
    }

    public bool TryRead(string name, [MaybeNullWhen(false)] out T value)
    {
        value = default;
        return false;
    }

    public IEnumerator<KeyValuePair<string, T>> GetEnumerator() => Enumerable.Empty<KeyValuePair<string, T>>().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
