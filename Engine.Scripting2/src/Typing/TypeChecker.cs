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

    /// <summary>
    /// As <see cref="Check"/>, and throws <see cref="TypeCheckException"/> unless <paramref name="expected"/> takes the
    /// expression's type (a start script against its parameter type).
    /// </summary>
    public static TypeCheckResult CheckAgainst(FlowExpression expression, Tau expected, IEnvironment<Tau>? environment, IEnumerable<ModuleMap<Symbol>>? modules = null)
    {
        var result = Check(expression, environment, modules);
        expected.Expect(result.Type);
        return result;
    }
}
