/*
 * Supplies what a workflow execution needs from outside, using in-memory collections and a
 * temporary folder. The fixture passes itself into the ExecutionContext it builds for several
 * roles. Tests can therefore see what the execution did through Treasures, Calls and Kept, and
 * shape the connector's answers through Connector. Nothing fills every remaining dependency with a
 * proxy that does nothing.
 */
using System.Reflection;
using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using ExecutionContext = ElbeRix.Flow.Engine.Context.ExecutionContext;

namespace ElbeRix.Flow.Engine.Tests;

/// <summary>
/// Makes the contexts executions under test run in: the fixture is their treasurer, connector task
/// executor, treasure cleaner and workflow supplier; their state goes to a temporary folder.
/// </summary>
internal sealed class Fixture : ICanCreateExecutionContexts, ITreasurer, IConnectorTaskExecutor, ITreasureCleaner, IExecutionTreasureReferenceProvider, IWorkflowSupplier, IDisposable
{
    /// <summary>
    /// Each fixture gets its own folder under the temp path, named by a new Guid, so the saved
    /// state of different tests stays apart; Dispose deletes it.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public Fixture(Workflow workflow) => Workflow = workflow;

    public Workflow Workflow { get; }
    public Dictionary<TreasureId, byte[]> Treasures { get; } = [];
    public List<IReadOnlyDictionary<string, Value>> Calls { get; } = [];
    /// <summary>
    /// Defaults to an empty result. A delegate that throws makes ExecuteAsync throw directly rather
    /// than return a faulted task, because it is called before Task.FromResult.
    /// </summary>
    public Func<IReadOnlyDictionary<string, Value>, IReadOnlyDictionary<string, Value>> Connector { get; set; } = _ => new Dictionary<string, Value>();
    public List<TreasureId> Kept { get; } = [];

    /// <summary>
    /// Because of the null-forgiving operator, a JSON that unpacks to null gives a null Workflow
    /// here without an error.
    /// </summary>
    public static async Task<Workflow> Read(string json) => (await new JsonPackingKit().ReadAndUnpack<Workflow>(new StringReader(json)))!;

    /// <summary>
    /// Starts at the first entry point, with the fixture serving as both the context factory and
    /// the workflow supplier.
    /// </summary>
    public Task<UserWorkflowExecution> Start(IEnvironment<Value> environment) =>
        UserWorkflowExecution.Create(Workflow.EntryPoints[0], this, this, Nothing.Of<IModuleVersionedSupplier>(), Nothing.Of<IAppLogger>(), environment);

    /// <summary>
    /// Builds a context with a new execution id, without the go-back or pause restrictions, and
    /// with preload resources included.
    /// </summary>
    public ValueTask<IExecutionContext> Context() =>
        CreateExecutionContext(CreateUniqueExecutionIdentity(), this, Nothing.Of<IModuleVersionedSupplier>(), false, false, Nothing.Of<IAppLogger>(), true);

    public ExecutionId CreateUniqueExecutionIdentity() => new(Guid.NewGuid());

    /// <summary>
    /// Each context gets a new package id and no module versions, so only the app id and version
    /// come from Workflow.
    /// </summary>
    public ValueTask<IExecutionContext> CreateExecutionContext(ExecutionId executionIdentity, IWorkflowSupplier workflowSupplier, IModuleVersionedSupplier moduleVersionedSupplier,
        bool preventUserGoBack, bool preventUserToPause, IAppLogger appLogger, bool includePreloadResources) =>
        new(new ExecutionContext(Workflow.AppId, Workflow.AppVersion, new ApplicationPackageId(Guid.NewGuid()), new Dictionary<AppId, AppVersion>(),
            EmptyEnvironment<Value>.Instance, executionIdentity, new JsonPackingKit(), "en", workflowSupplier, moduleVersionedSupplier, Nothing.Of<IFlowScriptModuleCompiler>(),
            this, new FolderState(IOFilePersistentStorage.Create(_folder)), this, ClientType.Web, executionIdentity,
            new FlowScriptContext(Nothing.Of<IHttpSender>(), new RuntimeOptions(), new BuiltInScriptModules(Nothing.Of<ILocalStorage>(), _ => null!)),
            preventUserGoBack, preventUserToPause, this, appLogger, ClientTheme.Default, this, TimeProvider.System, Nothing.Of<IExecutionTelemetry>()));

    /// <summary>
    /// A treasure that was never saved or added to Treasures makes the dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public Task<Stream> OpenTreasure(Treasure treasure) => Task.FromResult<Stream>(new MemoryStream(Treasures[treasure.Identity]));

    public ValueTask<bool> ContainsTreasure(Treasure treasure) => new(Treasures.ContainsKey(treasure.Identity));

    /// <summary>
    /// Buffers the writer's output in memory and stores a copy under the given id, replacing any
    /// earlier bytes; the id converts to the Treasure that is returned.
    /// </summary>
    public async Task<Treasure> SaveTreasure(Func<Stream, ValueTask> writer, TreasureId id)
    {
        using var stream = new MemoryStream();
        await writer(stream);
        Treasures[id] = stream.ToArray();
        return id;
    }

    public Task DownloadTreasure(ConnectorId connectorId, TreasureId treasureId, CancellationToken cancellationToken) => Task.CompletedTask;

    public Task<IReadOnlyDictionary<string, Value>> ExecuteAsync(IExecutionContext executionContext, AppId appId, AppVersion appVersion, IMaybe<ConnectorId> connectorId,
        IReadOnlyList<ModuleId> moduleRefs, ConnectorTaskId connectorTaskId, bool shouldTrace, IReadOnlyDictionary<string, Value> arguments, CancellationToken cancellationToken)
    {
        Calls.Add(arguments);
        return Task.FromResult(Connector(arguments));
    }

    public Task Comb(ExecutionId executionId, IEnumerable<TreasureId> treasures)
    {
        Kept.AddRange(treasures);
        return Task.CompletedTask;
    }

    public Task<IReadOnlySet<TreasureId>> GetReferencedTreasures(ExecutionId executionId) => Task.FromResult<IReadOnlySet<TreasureId>>(new HashSet<TreasureId>());

    /// <summary>
    /// Both supply methods ignore the requested id, version and package and return the one
    /// workflow.
    /// </summary>
    public ValueTask<Workflow> SupplyWorkflowAsync(AppId id, AppVersion? version, ApplicationPackageId packageId) => new(Workflow);

    public ValueTask<Workflow> SupplyWorkflowTransientAsync(AppId id, AppVersion? version, ApplicationPackageId packageId) => new(Workflow);

    public void Dispose()
    {
        if (Directory.Exists(_folder))
            Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Keeps execution state under the key exec, and gives each subtask a nested sector named after
    /// its execution id.
    /// </summary>
    private sealed record FolderState(IPersistentStorage StateStorage) : IExecutionStateStorage
    {
        public string StateEntryKey => "exec";
        public ExecutionId GetUniqueSubTaskExecutionIdentity() => new(Guid.NewGuid());
        public IExecutionStateStorage CreateSubtaskStorage(ExecutionId executionId) => new FolderState(StateStorage.Subsector(executionId.ToString()));
    }
}

/// <summary>
/// Does nothing: each member gives the default, a task done at once.
/// </summary>
public class Nothing : DispatchProxy
{
    /// <summary>
    /// DispatchProxy.Create builds its proxy for an interface type, so T must be one.
    /// </summary>
    public static T Of<T>() where T : class => Create<T, Nothing>();

    /// <summary>
    /// A Task return gives a completed task, and a non-void value type gives its default through
    /// Activator. Everything else gives null, including void, reference types and Task&lt;T&gt;.
    /// </summary>
    protected override object? Invoke(MethodInfo? method, object?[]? args) =>
        method!.ReturnType == typeof(Task) ? Task.CompletedTask
        : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType)
        : null;
}
