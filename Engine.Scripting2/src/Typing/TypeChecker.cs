using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Typing;

public static class TypeChecker
{
    /// <summary>
    /// The type of the expression with these variable types (none without an environment) and these
    /// modules. Throws <see cref="TypeCheckException"/> where the parts do not fit.
    /// </summary>
    public static TypeCheckResult Check(FlowExpression expression, IEnvironment<Tau>? environment, IEnumerable<ModuleMap<Symbol>>? modules = null) =>
        new(expression.Check(new TypeScope(environment ?? EmptyEnvironment<Tau>.Instance, (modules ?? []).ToDictionary(m => m.Name))));
}
