using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// A module's script is one FlowScript record, e.g. <c>{rate: 0.19, gross: { state.net * 1.19 }}</c>:
/// its members are what scripts call as <c>Module.member</c>, their types what the checker sees. The
/// script sees the built-in modules, taken at each compile (their local storage is the open environment's).
/// </summary>
public sealed class FlowScriptModuleCompiler(Func<BuiltInScriptModules> getBuiltInModules) : IFlowScriptModuleCompiler
{
    public (ModuleId, ModuleMap<Value>, ModuleMap<Symbol>) Compile(FlowScriptModule module, RuntimeOptions options, string languageCode)
    {
        var builtInModules = getBuiltInModules();
        var expression = ExpressionParser.Instance.ParseExpression(module.Script);
        if (!TypeChecker.Check(expression, null, builtInModules.Symbols).Type.IsRecord(out var type))
            throw new TypeCheckException($"The script of module '{module.Name}' is no record.");
        var value = expression.Evaluate(EmptyEnvironment<Value>.Instance, builtInModules.Values, options).AsTask().GetAwaiter().GetResult();
        if (!value.IsRecord(out var members))
            throw new TypeCheckException($"The script of module '{module.Name}' is no record.");
        return (module.Id,
            new ModuleMap<Value>(module.Name, members),
            new ModuleMap<Symbol>(module.Name, type.Members.ToDictionary(member => member.Key, member => new Symbol(member.Value))));
    }
}
