using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// The variables a script reads, by name; enumerating gives every variable once.
/// </summary>
public interface IEnvironment<T> : IEnumerable<KeyValuePair<string, T>>
{
    bool TryRead(string name, [MaybeNullWhen(false)] out T value);
}
