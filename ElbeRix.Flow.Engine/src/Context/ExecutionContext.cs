/*
 * Holds everything one execution runs in and hands it out through read-only properties.
 * CreateExecutionContext builds a sub-execution's context. It copies the app, root identity,
 * treasurer, script context, theme, time provider and telemetry. It takes the new identity,
 * suppliers, logger and user flags from its caller. It derives the state storage from this
 * context's own. So every context in a tree reports the same RootExecutionIdentity, while
 * ExecutionIdentity belongs to each one.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Serialization;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// Two ids come in: executionIdentity becomes RootExecutionIdentity and executionStepIdentity
/// becomes ExecutionIdentity; serializer, executionLanguageCode, moduleCompiler and clientType have
/// no property and are only passed on to sub-contexts.
/// </summary>
public sealed class ExecutionContext(
    AppId appId,
    AppVersion appVersion,
    ApplicationPackageId applicationPackageId,
    IReadOnlyDictionary<AppId, AppVersion> componentVersions,
    IEnvironment<Value> preloadResourceEnvironment,
    ExecutionId executionIdentity,
    IPackingKit serializer,
    string executionLanguageCode,
    IWorkflowSupplier availableWorkflowSupplier,
    IModuleVersionedSupplier moduleVersionedSupplier,
    IFlowScriptModuleCompiler moduleCompiler,
    IConnectorTaskExecutor connectorTaskExecutor,
    IExecutionStateStorage stateStorage,
    ITreasurer treasurer,
    ClientType clientType,
    ExecutionId executionStepIdentity,
    FlowScriptContext scriptContext,
    bool preventUserGoBack,
    bool preventUserToPause,
    ITreasureCleaner treasureCleaner,
    IAppLogger appLogger,
    ClientTheme theme,
    IExecutionTreasureReferenceProvider treasureReferenceProvider,
    TimeProvider timeProvider,
    IExecutionTelemetry executionTelemetry) : IExecutionContext
{
    public AppId AppId => appId;
    public AppVersion AppVersion => appVersion;
    public ApplicationPackageId PackageId => applicationPackageId;
    public IReadOnlyDictionary<AppId, AppVersion> ComponentVersions => componentVersions;
    /// <summary>
    /// A sub-context made without includePreloadResources gets an empty environment here.
    /// </summary>
    public IEnvironment<Value> PreloadResourceEnvironment => preloadResourceEnvironment;
    public ExecutionId RootExecutionIdentity => executionIdentity;
    public ExecutionId ExecutionIdentity => executionStepIdentity;
    /// <summary>
    /// A sub-context uses the supplier its creator passes, not this one.
    /// </summary>
    public IWorkflowSupplier WorkflowSupplier => availableWorkflowSupplier;
    public IModuleVersionedSupplier ModuleSupplier => moduleVersionedSupplier;
    public IConnectorTaskExecutor ConnectorTaskExecutor => connectorTaskExecutor;
    public IExecutionStateStorage StateStorage => stateStorage;
    public ITreasurer Treasurer => treasurer;
    public FlowScriptContext FlowScriptContext => scriptContext;
    /// <summary>
    /// Not inherited: each sub-context takes both user flags from its caller.
    /// </summary>
    public bool PreventUserGoBack => preventUserGoBack;
    public bool PreventUserToPause => preventUserToPause;
    public ITreasureCleaner TreasureCleaner => treasureCleaner;
    public IAppLogger AppLogger => appLogger;
    public ClientTheme ClientTheme => theme;
    public IExecutionTreasureReferenceProvider TreasureReferenceProvider => treasureReferenceProvider;
    public TimeProvider TimeProvider => timeProvider;
    public IExecutionTelemetry Telemetry => executionTelemetry;

    /// <summary>
    /// Delegates to the state storage, so ids come from the storage of this execution's level.
    /// </summary>
    public ExecutionId CreateUniqueExecutionIdentity() => stateStorage.GetUniqueSubTaskExecutionIdentity();

    /// <summary>
    /// A context for a sub-execution: same root, app and treasurer, its own identity and state storage.
    /// </summary>
    public ValueTask<IExecutionContext> CreateExecutionContext(ExecutionId executionIdentity, IWorkflowSupplier workflowSupplier,
        IModuleVersionedSupplier moduleVersionedSupplier, bool preventUserGoBack, bool preventUserToPause, IAppLogger appLogger, bool includePreloadResources) =>
        new(new ExecutionContext(appId, appVersion, applicationPackageId, componentVersions,
            includePreloadResources ? preloadResourceEnvironment : EmptyEnvironment<Value>.Instance, RootExecutionIdentity, serializer, executionLanguageCode,
            workflowSupplier, moduleVersionedSupplier, moduleCompiler, connectorTaskExecutor, stateStorage.CreateSubtaskStorage(executionIdentity), treasurer,
            clientType, executionIdentity, scriptContext, preventUserGoBack, preventUserToPause, treasureCleaner, appLogger, theme,
            treasureReferenceProvider, timeProvider, executionTelemetry));
}
