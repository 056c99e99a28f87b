using Client.Glossary;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// What an execution runs in. Creating a context from it makes one for a sub-execution, which shares
/// the root execution (and its treasures) but keeps its state apart.
/// </summary>
public interface IExecutionContext : ICanCreateExecutionContexts
{
    AppId AppId { get; }
    AppVersion AppVersion { get; }
    ApplicationPackageId PackageId { get; }
    IReadOnlyDictionary<AppId, AppVersion> ComponentVersions { get; }
    IEnvironment<Value> PreloadResourceEnvironment { get; }
    ExecutionId RootExecutionIdentity { get; }
    ExecutionId ExecutionIdentity { get; }
    IWorkflowSupplier WorkflowSupplier { get; }
    IModuleVersionedSupplier ModuleSupplier { get; }
    IConnectorTaskExecutor ConnectorTaskExecutor { get; }
    IExecutionStateStorage StateStorage { get; }
    ITreasurer Treasurer { get; }
    FlowScriptContext FlowScriptContext { get; }
    bool PreventUserGoBack { get; }
    bool PreventUserToPause { get; }
    ITreasureCleaner TreasureCleaner { get; }
    IExecutionTreasureReferenceProvider TreasureReferenceProvider { get; }
    IAppLogger AppLogger { get; }
    ClientTheme ClientTheme { get; }
    TimeProvider TimeProvider { get; }
    IExecutionTelemetry Telemetry { get; }
}
