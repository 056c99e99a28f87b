namespace Engine.Scripting2.Runtime;

/// <summary>
/// Starts empty; a write adds a variable or replaces its value.
/// </summary>
public sealed class MutableDictionaryEnvironment<T> : DictionaryEnvironment<T>
{
    private readonly Dictionary<string, T> _values;

    public MutableDictionaryEnvironment() : this(new Dictionary<string, T>())
    {
    }

    private MutableDictionaryEnvironment(Dictionary<string, T> values) : base(values) => _values = values;

    public void Write(string name, T value) => _values[name] = value;
}
