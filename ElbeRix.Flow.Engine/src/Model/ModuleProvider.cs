using Client.Glossary;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// A script module that a component adds at run time, carried with its script.
/// </summary>
public sealed record ModuleProvider(ModuleId Id, string Name, string Script)
{
    public (ModuleId, ModuleMap<Value>, ModuleMap<Symbol>) ToScriptingModule(string languageCode, RuntimeOptions options, IFlowScriptModuleCompiler compiler) =>
        compiler.Compile(new FlowScriptModule(Id, Name, Script), options, languageCode);
}
