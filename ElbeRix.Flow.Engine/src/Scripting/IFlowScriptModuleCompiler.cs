using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// Turns a module's script into the members scripts call and the types the checker sees.
/// </summary>
public interface IFlowScriptModuleCompiler
{
    (ModuleId, ModuleMap<Value>, ModuleMap<Symbol>) Compile(FlowScriptModule module, RuntimeOptions options, string languageCode);
}
