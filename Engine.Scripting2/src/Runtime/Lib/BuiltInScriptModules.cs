/*
 * Builds every library function as a flat list of dotted name, type and body, then groups it by
 * the part before the dot. From that one grouping it derives two parallel views: Values, with
 * callable function values for running scripts, and Symbols, with their types for checking.
 * Because both views come from the same list, their module and member names always match. The
 * constructor asks provideDeviceFunction once for each device function name.
 */
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

/// <summary>
/// The library modules every script reaches by name: the device modules (Network, Environment, User,
/// Settings, Client, WorkItems), whose functions the client provides by "Module.function" name;
/// LocalStorage over the given store; and Trace, which logs to the run's trace logger.
/// </summary>
public sealed class BuiltInScriptModules
{
    /// <summary>
    /// Each entry is a "Module.function" name with the result type; every device function takes no
    /// parameters.
    /// </summary>
    private static readonly (string Name, Tau Result)[] DeviceFunctions =
    [
        ("Network.getStatus", Tau.Text), ("Network.getConnectionType", Tau.Text), ("Network.getOnlineDuration", Tau.Number),
        ("Environment.getName", Tau.Text), ("Environment.getType", Tau.Text), ("Environment.getKind", Tau.Text),
        ("User.getName", Tau.Text), ("User.getEmail", Tau.Text),
        ("Settings.getTheme", Tau.Text), ("Settings.getLanguageCode", Tau.Text),
        ("Client.getType", Tau.Text), ("Client.getVersion", Tau.Text), ("Client.getFlowScriptVersion", Tau.Text),
        ("WorkItems.getPendingCount", Tau.Number), ("WorkItems.getErrorCount", Tau.Number), ("WorkItems.isSyncing", Tau.Boolean),
    ];

    public BuiltInScriptModules(ILocalStorage localStorage, Func<string, Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>>> provideDeviceFunction)
    {
        // Device bodies are fetched here during construction, not at call time.
        var functions = DeviceFunctions
            .Select(f => new Function(f.Name, new FunctionTau([], f.Result), provideDeviceFunction(f.Name)))
            .Concat(LocalStorageFunctions(localStorage))
            .Append(new Function("Trace.log", new FunctionTau([Tau.Any], Tau.Null), Log))
            .GroupBy(f => f.Name.Split('.')[0])
            .ToList();
        // Each module's functions are wrapped as function values, keyed by the name after the dot.
        Values = [.. functions.Select(m => new ModuleMap<Value>(m.Key, m.ToDictionary(f => f.Name.Split('.')[1], f => ValueFactory.Instance.Function(f.Body))))];
        Symbols = [.. functions.Select(m => new ModuleMap<Symbol>(m.Key, m.ToDictionary(f => f.Name.Split('.')[1], f => new Symbol(f.Type))))];
    }

    public IReadOnlyList<ModuleMap<Value>> Values { get; }
    public IReadOnlyList<ModuleMap<Symbol>> Symbols { get; }

    private static IEnumerable<Function> LocalStorageFunctions(ILocalStorage storage)
    {
        var factory = ValueFactory.Instance;
        // Two text parameters, shared by get, exists and delete.
        Tau[] entry = [Tau.Text, Tau.Text];
        yield return new("LocalStorage.get", new FunctionTau(entry, new NullableTau(Tau.Text)),
            async (a, _) => await storage.Get(Text(a[0]), Text(a[1])) is { } found ? factory.Text(found.Value) : factory.Null());
        yield return new("LocalStorage.set", new FunctionTau([Tau.Text, Tau.Text, Tau.Text], Tau.Boolean),
            async (a, _) => factory.Boolean(await storage.Set(Text(a[0]), Text(a[1]), Text(a[2]))));
        yield return new("LocalStorage.exists", new FunctionTau(entry, Tau.Boolean), async (a, _) => factory.Boolean(await storage.Exists(Text(a[0]), Text(a[1]))));
        yield return new("LocalStorage.delete", new FunctionTau(entry, Tau.Boolean), async (a, _) => factory.Boolean(await storage.Delete(Text(a[0]), Text(a[1]))));
        yield return new("LocalStorage.deleteAll", new FunctionTau([Tau.Text], Tau.Boolean), async (a, _) => factory.Boolean(await storage.DeleteAll(Text(a[0]))));
        yield return new("LocalStorage.listKeys", new FunctionTau([Tau.Text], new SequenceTau(Tau.Text)),
            async (a, _) => factory.Sequence([.. (await storage.ListKeys(Text(a[0]))).Select(factory.Text)]));
    }

    /// <summary>
    /// Logs only when a trace logger is set and has the trace module enabled, and it always returns
    /// null to match the declared null result.
    /// </summary>
    private static async ValueTask<Value> Log(IReadOnlyList<Value> arguments, IFunctionCallContext context)
    {
        if (context.Options.TraceLogger is { LoggingTraceModuleEnabled: true } logger)
            await logger.Log(arguments[0]);
        return ValueFactory.Instance.Null();
    }

    private sealed record Function(string Name, FunctionTau Type, Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Body);

    /// <summary>
    /// Throws with the value's kind when a LocalStorage argument is not a text.
    /// </summary>
    private static string Text(Value value) =>
        value.IsText(out var text) ? text : throw new InvalidOperationException($"Expected a text, found {value.Kind}");
}
