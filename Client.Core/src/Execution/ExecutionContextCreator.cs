/*
 * Builds the per-execution context for the flow engine. It picks a treasurer, optionally resolves
 * preload resources into a script environment, and compiles every script module and module
 * provider into a shared FlowScriptContext. It then hands these, plus storage, theme and the
 * constructor's dependencies, to the engine's ExecutionContext. ResolvePreloadResourceValues and
 * ToScriptingModule are helpers of CreateExecutionContext, and CreateUniqueExecutionIdentity
 * supplies fresh ids for it.
 */
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Typing;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

/// <summary>
/// When treasurer is passed in, it is used for every context this instance creates;
/// readonlyTreasurer only matters when a new treasurer has to be created per execution.
/// </summary>
public class ExecutionContextCreator(
  IConnectorTaskExecutor connectorTaskExecutor,
  IClientContext clientContext,
  AppId appId,
  AppVersion appVersion,
  ApplicationPackageId applicationPackageId,
  IReadOnlyDictionary<AppId, AppVersion> componentVersions,
  IExecutionStorageManager executionStorageManager,
  IReadOnlyList<FlowScriptModule> modules,
  IReadOnlyList<ModuleProvider> moduleProviders,
  IHttpSender httpSender,
  IThemeInfoProvider themeInfoProvider,
  IPreloadResourceResolver preloadResourceResolver,
  IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName,
  IExecutionTreasureReferenceProvider executionTreasureReferenceProvider,
  TimeProvider timeProvider,
  RuntimeOptions baseRuntimeOptions,
  BuiltInScriptModules builtInModules,
  IExecutionTelemetry executionTelemetry,
  IFlowScriptModuleCompiler moduleCompiler,
  IReadonlyTreasurer? readonlyTreasurer = null,
  ITreasurer? treasurer = null) : ICanCreateExecutionContexts
{
  public async ValueTask<IExecutionContext> CreateExecutionContext(ExecutionId executionIdentity, IWorkflowSupplier workflowSupplier, IModuleVersionedSupplier moduleVersionedSupplier, bool preventUserGoBack, bool preventUserToPause, IAppLogger appLogger, bool includePreloadResources)
  {
    // The treasurer is chosen first because preload resolution in the next step reads through it.
    ITreasurer executionTreasurer = treasurer ?? await executionStorageManager.CreateExecutionTreasurer(executionIdentity, preloadResourceIdByVariableName, readonlyTreasurer);
    // With includePreloadResources false, no resolver call is made and scripts see an empty
    // environment instead.
    IEnvironment<Value> preloadResourceEnvironment = includePreloadResources ? await ResolvePreloadResourceValues(preloadResourceIdByVariableName, executionTreasurer) : EmptyEnvironment<Value>.Instance;
    FlowScriptContext scriptContext = new(httpSender, baseRuntimeOptions, builtInModules);
    // Modules are fetched through moduleVersionedSupplier and compiled with runtime options
    // carrying a trace logger named after each module, while providers compile themselves with
    // baseRuntimeOptions. Modules come first, then providers.
    IEnumerable<(ModuleId, ModuleMap<Value>, ModuleMap<Symbol>)> compiledModules = await modules.ToAsyncEnumerable().SelectAwaitWithoutCancellation((m) => ToScriptingModule(clientContext.LanguageCode, m.Name, m.Id, moduleVersionedSupplier, scriptContext.GetScriptRuntimeOptions(appLogger.GetTraceLogger(m.Name)), moduleCompiler)).Concat(moduleProviders.ToAsyncEnumerable().Select((m) => m.ToScriptingModule(clientContext.LanguageCode, baseRuntimeOptions, moduleCompiler))).ToListAsync();
    // Ids are concatenated modules-then-providers, the same order as compiledModules.
    scriptContext.AddModules(appId, modules.Select(m => m.Id).Concat(moduleProviders.Select(m => m.Id)), compiledModules);
    // The workflow supplier is wrapped in a CachingWorkflowSupplier, and the execution id is also
    // passed as the step identity; state storage and theme are awaited inline during construction.
    return new ElbeRix.Flow.Engine.Context.ExecutionContext(
      appId: appId,
      appVersion: appVersion,
      applicationPackageId: applicationPackageId,
      componentVersions: componentVersions,
      preloadResourceEnvironment: preloadResourceEnvironment,
      executionIdentity: executionIdentity,
      serializer: clientContext.Writer,
      executionLanguageCode: clientContext.LanguageCode,
      availableWorkflowSupplier: new CachingWorkflowSupplier(workflowSupplier),
      moduleVersionedSupplier: moduleVersionedSupplier,
      moduleCompiler: moduleCompiler,
      connectorTaskExecutor: connectorTaskExecutor,
      stateStorage: await executionStorageManager.CreateStateStorage(executionIdentity),
      treasurer: executionTreasurer,
      clientType: clientContext.ClientType,
      executionStepIdentity: executionIdentity,
      scriptContext: scriptContext,
      preventUserGoBack: preventUserGoBack,
      preventUserToPause: preventUserToPause,
      treasureCleaner: new TreasureCleaner(executionStorageManager),
      appLogger: appLogger,
      theme: await themeInfoProvider.GetTheme(),
      treasureReferenceProvider: executionTreasureReferenceProvider,
      timeProvider: timeProvider,
      executionTelemetry: executionTelemetry);
  }

  private static async ValueTask<(ModuleId, ModuleMap<Value>, ModuleMap<Symbol>)>
    ToScriptingModule(string languageCode, string name, ModuleId moduleId, IModuleVersionedSupplier supplier, RuntimeOptions scriptRuntimeOptions, IFlowScriptModuleCompiler moduleCompiler)
  {
    // Every module listed in the constructor must be obtainable from the supplier for this
    // execution.
    if ((await supplier.GetModule(moduleId)).TryGetValue(out FlowScriptModule module) is false)
    {
      throw new ProgrammerSanityException($"Module with id {moduleId} should be found by the {nameof(supplier)}");
    }
    // The with-expression copies the fetched module under the configured name, so the supplier's
    // own record keeps its name.
    return moduleCompiler.Compile(module with { Name = name }, scriptRuntimeOptions, languageCode);
  }
  public ExecutionId CreateUniqueExecutionIdentity()
  {
    // Each call yields a new random Guid and never reuses an earlier id.
    return new ExecutionId(Guid.NewGuid());
  }

  private async ValueTask<IEnvironment<Value>> ResolvePreloadResourceValues(
    IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName,
    ITreasurer treasurer)
  {
    // Capacity is the number of mapped variables, the maximum the environment can hold.
    var values = new Dictionary<string, Value>(preloadResourceIdByVariableName.Count);
    foreach ((string variable, PreloadResourceId resourceId) in preloadResourceIdByVariableName)
    {
      // A resource that fails to resolve is skipped, so its variable is simply absent from the
      // environment rather than causing an error.
      if ((await preloadResourceResolver.ResolvePreloadResource(resourceId, treasurer)).TryGetValue(out Value? value))
      {
        values.Add(variable, value);
      }
    }
    return new DictionaryEnvironment<Value>(values);

  }
}
