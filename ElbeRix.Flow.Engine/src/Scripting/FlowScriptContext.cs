using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.Logging;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// The script modules of the apps a run reaches, over the built-in ones, and the options scripts run with.
/// </summary>
public sealed class FlowScriptContext(IHttpSender httpSender, RuntimeOptions baseRuntimeOptions, BuiltInScriptModules builtInModules)
{
    private readonly Dictionary<ModuleId, ModuleMap<Value>> _modules = [];
    private readonly Dictionary<AppId, IReadOnlyList<ModuleId>> _appModules = [];

    public RuntimeOptions BaseRuntimeOptions => baseRuntimeOptions;

    public RuntimeOptions GetScriptRuntimeOptions(ITraceLogger traceLogger) => baseRuntimeOptions with { TraceLogger = traceLogger };

    /// <summary>
    /// Gives the app the modules of <paramref name="moduleIds"/>, among them the compiled ones.
    /// </summary>
    public void AddModules(AppId appId, IEnumerable<ModuleId> moduleIds, IEnumerable<(ModuleId, ModuleMap<Value>, ModuleMap<Symbol>)> compiledModules)
    {
        foreach (var (id, values, _) in compiledModules)
            _modules[id] = values;
        _appModules[appId] = [.. moduleIds];
    }

    public IReadOnlyList<ModuleMap<Value>> GetRuntimeModules(AppId appId) =>
        [.. _appModules.GetValueOrDefault(appId, []).Where(_modules.ContainsKey).Select(id => _modules[id]), .. builtInModules.Values];
}
