using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// Variables over an outer environment, whose variables of the same names they hide, with the modules
/// and options scripts evaluated in it run with.
/// </summary>
public sealed class EvaluationEnvironment(IReadOnlyDictionary<string, Value> variables, IEnvironment<Value> outer, IReadOnlyList<ModuleMap<Value>> modules, RuntimeOptions options)
    : IEnvironment<Value>
{
    public IReadOnlyList<ModuleMap<Value>> Modules => modules;

    public RuntimeOptions Options => options;

    public bool TryRead(string name, [MaybeNullWhen(false)] out Value value) => variables.TryGetValue(name, out value) || outer.TryRead(name, out value);

    public ValueTask<Value> Evaluate(FlowExpression expression) => expression.Evaluate(this, modules, options);

    public IEnumerator<KeyValuePair<string, Value>> GetEnumerator() => outer.Where(v => !variables.ContainsKey(v.Key)).Concat(variables).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
