using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2;

/// <summary>
/// A parsed FlowScript expression. A name that is no variable of the environment is looked up among the
/// modules, so <c>Network.getStatus()</c> calls a module function.
/// </summary>
public abstract record FlowExpression
{
    public ValueTask<Value> Evaluate(IEnvironment<Value> environment, IEnumerable<ModuleMap<Value>> modules, RuntimeOptions options) =>
        Evaluate(new Scope(environment, modules.ToDictionary(m => m.Name), options));

    internal abstract ValueTask<Value> Evaluate(Scope scope);

    internal abstract Tau Check(TypeScope scope);
}
