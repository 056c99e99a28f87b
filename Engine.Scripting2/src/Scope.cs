using Engine.Scripting2.Runtime;

namespace Engine.Scripting2;

/// <summary>
/// What an expression is evaluated in; functions get it as their call context.
/// </summary>
internal sealed record Scope(IEnvironment<Value> Environment, IReadOnlyDictionary<string, ModuleMap<Value>> Modules, RuntimeOptions Options)
    : IFunctionCallContext;
