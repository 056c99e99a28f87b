using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;

namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// What scripts of an execution run with: the options and the built-in modules over the client's
/// local storage and device functions.
/// </summary>
public sealed class EngineRuntimeOptionsProvider(IFlowScriptLocalStorageProvider localStorageProvider, IDeviceSessionInfoModuleProvider deviceFunctions)
{
    public RuntimeOptions CreateRuntimeOptions() => new();

    public BuiltInScriptModules GetBuiltInModules() => new(localStorageProvider.CreateFlowScriptLocalStorage(), deviceFunctions.Provide);
}
