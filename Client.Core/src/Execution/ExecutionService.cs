/*
 * Prepares and resumes workflow executions for apps, components, app links and inbox tasks, and
 * runs the machine workflows that produce inbox tasks. Most entry points follow one path: find the
 * app and its package in the client state container, load the workflow, check that its preload
 * resources are downloaded and not expired, build an ExecutionContextCreator from the injected
 * services, and hand it to UserWorkflowExecution or MachineWorkflowExecution. The four public
 * Prepare...Execution methods first clean the execution storage. Most preparation runs inside a
 * telemetry span that gets the app context and the new execution's identity; on any exception the
 * span is failed, the error is logged and the exception is rethrown.
 */
using System.Collections.Immutable;
using System.Globalization;
using Client.Core.Applications;
using Client.Core.Error;
using Client.Core.Inbox;
using Client.Core.Logging;
using Client.Core.Modules;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Core.Telemetry;
using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Microsoft.Extensions.Logging;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Flow.Engine.Text;
using ElbeRix.Flow.Engine.Values;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public partial class ExecutionService : IExecutionService
{
    private readonly IClientContext _clientContext;
    /// <summary>
    /// Invoked on each use rather than read once, so every call sees the current container. It may
    /// yield none: GetCurrentClientStateContainerOrFail turns that into a
    /// ProgrammerSanityException, and PrepareComponentExecution treats it as a non-dev session.
    /// </summary>
    private readonly Func<IMaybe<IClientStateContainer>> _getClientStateContainer;
    private readonly IAppSupplier _appSupplier;
    private readonly IConnectorTaskExecutor _connectorTaskExecutor;
    private readonly IWorkflowSupplier _workflowSupplier;
    private readonly IExecutionStorageManager _executionStorageManager;
    private readonly IReloadService _reloadService;
    private readonly IModuleSupplier _moduleSupplier;
    private readonly IHttpSender _httpSender;
    private readonly IThemeInfoProvider _themeInfoProvider;
    private readonly IPreloadResourceResolver _preloadResourceResolver;
    private readonly IPreloadStorageProvider _preloadStorageProvider;
    /// <summary>
    /// GetPreloadVariables uses this to refuse a start while any required preload reference is
    /// still downloading.
    /// </summary>
    private readonly IPreloadProcessStatusManager _preloadProcessStatusManager;
    /// <summary>
    /// Asked only after every preload reference is known to have stored state.
    /// </summary>
    private readonly IPreloadExpirationChecker _preloadExpirationChecker;
    private readonly IExecutionTreasureReferenceProvider _executionTreasureReferenceProvider;
    private readonly TimeProvider _timeProvider;
    private readonly IInboxStorageReader _storageReader;
    private readonly IInboxStorageWriter _storageWriter;
    /// <summary>
    /// Each ExecutionContextCreator built here gets fresh runtime options and the built-in module
    /// list from this provider.
    /// </summary>
    private readonly EngineRuntimeOptionsProvider _engineRuntimeOptionsProvider;
    private readonly ICoreTelemetry _coreTelemetry;
    private readonly IExecutionTelemetry _executionTelemetry;
    private readonly IFlowScriptModuleCompiler _moduleCompiler;

    /// <summary>
    /// Only stores the dependencies, with no null checks and no other work, so a null service fails
    /// only when a method first uses it.
    /// </summary>
    public ExecutionService(
        IClientContext clientContext,
        Func<IMaybe<IClientStateContainer>> getClientStateContainer,
        IAppSupplier appSupplier,
        IConnectorTaskExecutor connectorTaskExecutor,
        IWorkflowSupplier workflowSupplier,
        IExecutionStorageManager executionStorageManager,
        IReloadService reloadService,
        IModuleSupplier moduleSupplier,
        IHttpSender httpSender,
        IThemeInfoProvider themeInfoProvider,
        IPreloadResourceResolver preloadResourceResolver,
        IPreloadStorageProvider preloadStorageProvider,
        IPreloadProcessStatusManager preloadProcessStatusManager,
        IPreloadExpirationChecker preloadExpirationChecker,
        IExecutionTreasureReferenceProvider executionTreasureReferenceProvider,
        TimeProvider timeProvider,
        IInboxStorageReader storageReader,
        IInboxStorageWriter storageWriter,
        EngineRuntimeOptionsProvider engineRuntimeOptionsProvider,
        ICoreTelemetry coreTelemetry,
        IExecutionTelemetry executionTelemetry,
        IFlowScriptModuleCompiler moduleCompiler)
    {
        _clientContext = clientContext;
        _getClientStateContainer = getClientStateContainer;
        _appSupplier = appSupplier;
        _connectorTaskExecutor = connectorTaskExecutor;
        _workflowSupplier = workflowSupplier;
        _executionStorageManager = executionStorageManager;
        _reloadService = reloadService;
        _moduleSupplier = moduleSupplier;
        _httpSender = httpSender;
        _themeInfoProvider = themeInfoProvider;
        _preloadResourceResolver = preloadResourceResolver;
        _preloadStorageProvider = preloadStorageProvider;
        _preloadProcessStatusManager = preloadProcessStatusManager;
        _preloadExpirationChecker = preloadExpirationChecker;
        _executionTreasureReferenceProvider = executionTreasureReferenceProvider;
        _timeProvider = timeProvider;
        _storageReader = storageReader;
        _storageWriter = storageWriter;
        _engineRuntimeOptionsProvider = engineRuntimeOptionsProvider;
        _coreTelemetry = coreTelemetry;
        _executionTelemetry = executionTelemetry;
        _moduleCompiler = moduleCompiler;
    }

    /// <summary>
    /// Starts an app from the version found by id after a package reload. The workflow and the
    /// preload variable map are resolved, and the caller's optional environment seeds the first
    /// user entry point. The optional readonlyTreasurer is passed through to the execution context.
    /// Lookup, preload and expiry exceptions from the helpers are recorded on the span, logged and
    /// rethrown.
    /// </summary>
    public async ValueTask<PreparedExecution> PrepareAppExecution(AppId appId,
        IMaybe<AppVersion> appVersion,
        IMaybe<IEnvironment<Value>> environment,
        bool shouldLog,
        bool ignoreExpiredIfAllowed,
        IReadonlyTreasurer? readonlyTreasurer = null)
    {
        // Runs before the span and outside the try, so a failure while cleaning is neither logged
        // here nor recorded on a span.
        await CleanupPreviousExecution();

        using var telemetrySpan = _coreTelemetry.CreatePrepareExecutionSpan();

        try
        {
            // With no version, the helper reloads the packages and then looks the app up by id
            // alone.
            var (app, appPackageId) =
                await GetApplicationAndPackageInfo(appId,
                    new None<AppVersion>()); //When starting a new application from main menu, we assume that the container state is in sync with the state on the backend
            var workflow = await GetWorkflow(app.AppId, app.ContentKey, appPackageId);

            // Set only once the app is known, so a failed lookup is recorded on a span that has no
            // execution context.
            telemetrySpan.SetExecutionContext(app.AppId, app.VersionId, app.Title, appPackageId, _clientContext.LanguageCode);

            // Throws if any preload reference is downloading, has no stored state or has expired;
            // ignoreExpiredIfAllowed lets through only an expiry state that is marked as allowed.
            var preloadResources =
                await GetPreloadVariables(app.AppId, app.ComponentVersions, workflow, ignoreExpiredIfAllowed);

            var initialEnvironment = await CreateInitialEnvironment(environment);

            var result = await PrepareExecutionBase(
                workflow,
                app,
                appPackageId,
                preloadResources,
                initialEnvironment,
                shouldLog,
                readonlyTreasurer);

            // Stored only after the execution has been created, so a failed preparation leaves no
            // execution identity on the span.
            await telemetrySpan.StoreExecution(result.Execution.Identity);

            return result;
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _coreTelemetry.Logger.LogError(ex, "Failed to prepare app execution for {AppId}", appId);
            throw;
        }
    }

    /// <summary>
    /// Same flow as PrepareAppExecution, except that the entry environment comes from string link
    /// parameters. These are converted against the parameter record type of the workflow's first
    /// user entry point, and no readonly treasurer is passed. If the workflow has no user entry
    /// point, First throws InvalidOperationException, which the catch below records and rethrows.
    /// </summary>
    public async ValueTask<PreparedExecution> PrepareAppExecutionFromLink(AppId appId,
        IReadOnlyDictionary<string, string> startingParameters,
        bool shouldLog, bool ignoreExpiredIfAllowed)
    {
        await CleanupPreviousExecution();

        using var telemetrySpan = _coreTelemetry.CreatePrepareExecutionSpan();

        try
        {
            var (app, appPackageId) =
                await GetApplicationAndPackageInfo(appId,
                    new None<AppVersion>()); //When starting a new application from main menu, we assume that the container state is in sync with the state on the backend
            var workflow = await GetWorkflow(app.AppId, app.ContentKey, appPackageId);

            telemetrySpan.SetExecutionContext(app.AppId, app.VersionId, app.Title, appPackageId, _clientContext.LanguageCode);

            var preloadResourceIdByVariableName =
                await GetPreloadVariables(app.AppId, app.ComponentVersions, workflow, ignoreExpiredIfAllowed);

            // The parameter record type is taken from the first user entry point among the
            // workflow's entry points. Link parameters are converted against that type before the
            // environment is built.
            var startingWorkflow = workflow.EntryPoints.OfType<UserEntryPoint>().First();
            var entryEnvironment = ApplicationLinkParametersConverter
                .CreateEnvironmentFromLinkParameters(startingWorkflow.GetParameterRecordType(), startingParameters);

            // Wrapped with Actually.Yes so CreateInitialEnvironment receives it the same way as a
            // caller-supplied environment.
            var initialEnvironment = await CreateInitialEnvironment(Actually.Yes(entryEnvironment));

            var result = await PrepareExecutionBase(
                workflow,
                app,
                appPackageId,
                preloadResourceIdByVariableName,
                initialEnvironment,
                shouldLog);

            await telemetrySpan.StoreExecution(result.Execution.Identity);

            return result;
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _coreTelemetry.Logger.LogError(ex, "Failed to prepare app execution from link for {AppId}", appId);
            throw;
        }
    }

    /// <summary>
    /// Resumes work on one stored inbox task. The app is pinned to the exact version in
    /// inboxAppReference, and the task data stored under key becomes the entry environment. An
    /// inbox task treasurer for that app version is passed as the execution's readonly treasurer,
    /// and logging is off.
    /// </summary>
    public async ValueTask<PreparedExecution> PrepareInboxTaskExecution(
        AppVersionReference inboxAppReference,
        string key, bool ignoreExpiredIfAllowed)
    {
        await CleanupPreviousExecution();

        using var telemetrySpan = _coreTelemetry.CreatePrepareExecutionSpan();

        try
        {
            // Giving a version selects the versioned lookup, which also requires a sequential
            // architecture. The packages are still reloaded first because
            // ensureAppIsTheLatestVersion keeps its default of true.
            var (app, appPackageId) =
                await GetApplicationAndPackageInfo(
                    inboxAppReference.AppId,
                    Actually.Yes(inboxAppReference.AppVersion));

            var workflow = await GetWorkflow(app.AppId, app.ContentKey, appPackageId);

            telemetrySpan.SetExecutionContext(app.AppId, app.VersionId, app.Title, appPackageId, _clientContext.LanguageCode);

            var preloadResourceIdByVariableName =
                await GetPreloadVariables(app.AppId, app.ComponentVersions, workflow, ignoreExpiredIfAllowed);

            // This treasurer is used twice: as the attachment writer behind the treasurer that
            // reads the task data, and as the execution's readonly treasurer.
            var inboxTreasurer = await _storageWriter.CreateInboxTaskTreasurer(inboxAppReference);
            var entryEnvironment =
                await CreateEnvironmentForInboxTask(inboxAppReference, key, inboxTreasurer, preloadResourceIdByVariableName);

            // The entry environment already went through CreateInitialEnvironment inside
            // CreateEnvironmentForInboxTask, so it is passed as is.
            var result = await PrepareExecutionBase(
                workflow,
                app,
                appPackageId,
                preloadResourceIdByVariableName,
                entryEnvironment,
                false, inboxTreasurer);

            await telemetrySpan.StoreExecution(result.Execution.Identity);

            return result;
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _coreTelemetry.Logger.LogError(ex, "Failed to prepare inbox task execution for {AppId} {AppVersion}", inboxAppReference.AppId, inboxAppReference.AppVersion);
            throw;
        }
    }

    /// <summary>
    /// Prepares a user execution for a single component. There is no app lookup, no package reload
    /// and no preload check: the caller supplies the package, the content key and the component
    /// versions. componentVersions is changed in place; it gains or overwrites the entry for appId
    /// with the content key's version. Logging is always on.
    /// </summary>
    public async ValueTask<PreparedExecution> PrepareComponentExecution(
        ApplicationPackageId packageId,
        AppId appId,
        AppContentKey contentKey,
        IMaybe<IEnvironment<Value>> environment,
        Dictionary<AppId, AppVersion> componentVersions)
    {
        await CleanupPreviousExecution();

        using var telemetrySpan = _coreTelemetry.CreatePrepareExecutionSpan();

        try
        {
            // In a dev session the workflow is fetched by version through the transient supplier
            // call, otherwise by full content key. SelectOrFalse yields false when there is no
            // container or no session state, which selects the content-key path.
            var workflow = _getClientStateContainer.Invoke().Bind(x => x.GetSessionStateContainer().GetState())
                .SelectOrFalse(x => x.IsDev())
                ? await GetWorkflowTransient(appId, contentKey.Version, packageId)
                : await GetWorkflow(appId, contentKey, packageId);

            // The workflow name takes the place of the app title because no App record is loaded
            // on this path.
            telemetrySpan.SetExecutionContext(appId, contentKey.Version, workflow.WorkflowName, packageId, _clientContext.LanguageCode);

            // Component executions get no preload variables. This empty map is what the
            // PreparedExecution reports, while the context creator receives a separate empty
            // immutable map.
            var preloadVariables = new Dictionary<string, PreloadResourceId>();

            // The context creator built by PrepareExecutionComponentBase gets neither an inbox
            // treasurer nor an execution treasurer here.
            var (contextCreator, moduleSupplier, entryEnvironment) =
                await PrepareExecutionComponentBase(appId, contentKey.Version, packageId, componentVersions, workflow,
                    environment, ImmutableDictionary<string, PreloadResourceId>.Empty);

            var execution = await UserWorkflowExecution.Create(
                workflow.EntryPoints.OfType<UserEntryPoint>().First(),
                contextCreator,
                _workflowSupplier,
                moduleSupplier,
                new AppLogger(true, _timeProvider),
                entryEnvironment,
                throwExceptionOnUnhandledError: true);

            await telemetrySpan.StoreExecution(execution.Identity);

            // The workflow name is also used as the display name of the prepared execution.
            return new PreparedExecution(execution, preloadVariables, workflow.WorkflowName, contentKey);
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _coreTelemetry.Logger.LogError(ex, "Failed to prepare component execution for {AppId} {AppVersion}", appId, contentKey.Version);
            throw;
        }
    }

    /// <summary>
    /// Rebuilds an execution from a locally saved running job. Modules and module providers come
    /// from the job's saved lists, and an inbox task treasurer is attached only if inbox storage
    /// reports a running task for the job's app version. The snapshot is read through a context
    /// keyed by the saved execution id. There is no cleanup, no telemetry span and no preload check
    /// here, and the saved preload map is reused as it is.
    /// </summary>
    public async ValueTask<PausedExecution> GetPausedExecution(LocalRunningJobState localJob)
    {
        // Built from the job's saved component versions, so module versions resolve as they did
        // when the job was saved.
        var moduleSupplier = GetModuleSupplier(localJob.ApplicationPackageId, localJob.ComponentVersions);

        // A job saved without script modules resumes with none; the workflow's module list is not
        // read again.
        var modules = localJob.ScriptModules != null
            ? await GetModules(localJob.ScriptModules, moduleSupplier)
            : Array.Empty<FlowScriptModule>();

        // A job without saved module providers resumes with an empty collection.
        var embeddedModules = localJob.ModuleProviders ?? [];

        IInboxTreasurer? inboxTreasurer = null;

        // This check decides the treasurer: a job that matches a running inbox task gets an inbox
        // treasurer, and any other job gets null.
        var isInboxTask = await _storageReader.HasRunningTask(new AppVersionReference(localJob.ApplicationId, localJob.ApplicationVersion));

        if (isInboxTask)
        {
            inboxTreasurer =
                await _storageWriter.CreateInboxTaskTreasurer(new AppVersionReference(localJob.ApplicationId, localJob.ApplicationVersion));
        }

        var contextCreator = new ExecutionContextCreator(
             _connectorTaskExecutor,
             _clientContext,
             localJob.ApplicationId,
             localJob.ApplicationVersion,
             localJob.ApplicationPackageId,
             localJob.ComponentVersions,
             _executionStorageManager,
             modules,
             embeddedModules,
             _httpSender,
             _themeInfoProvider,
             _preloadResourceResolver,
             localJob.PreloadResourceIdByVariableName,
             _executionTreasureReferenceProvider,
             _timeProvider,
             _engineRuntimeOptionsProvider.CreateRuntimeOptions(),
             _engineRuntimeOptionsProvider.GetBuiltInModules(),
             _executionTelemetry,
             _moduleCompiler,
             inboxTreasurer);

        // The job's saved PreventUserGoBack and PreventUserToPause flags are restored, logging is
        // off and preload resources are included.
        var context = await contextCreator.CreateExecutionContext(
             localJob.ExecutionId,
             _workflowSupplier,
             moduleSupplier,
             localJob.PreventUserGoBack,
             localJob.PreventUserToPause,
             new AppLogger(false, _timeProvider),
             includePreloadResources: true);

        // Uses Read rather than Create, so the result comes from the context built for
        // localJob.ExecutionId and not from an entry point.
        var executionSnapshot = await UserWorkflowExecution.Read(context);

        return new PausedExecution(
                executionSnapshot,
                localJob.PreloadResourceIdByVariableName,
                localJob.AppName,
                localJob.AppContentKey ?? localJob.ApplicationVersion.ToContentKey());
    }

    /// <summary>
    /// Prepares a machine workflow and runs it to completion, returning its result, which may be
    /// null. No entry environment and no preload variables are used. The caller's treasurer, if
    /// any, goes to the context creator.
    /// </summary>
    public async Task<MachineWorkflowExecution.RunResult?>
        ExecuteMachineWorkflowExecutionWithResult(
            ApplicationPackageId packageId,
            Dictionary<AppId, AppVersion> componentVersions,
            Workflow workflow,
            ITreasurer? treasurer,
            CancellationToken cancellationToken)
    {
        MachineWorkflowExecution execution;

        // The span covers preparation only. It is disposed before RunAsync, so a failure during
        // the run is neither recorded on it nor logged here, and it reaches the caller unchanged.
        using (var telemetrySpan = _coreTelemetry.CreatePrepareExecutionSpan())
        {
            try
            {
                telemetrySpan.SetExecutionContext(workflow.AppId, workflow.AppVersion, workflow.WorkflowName, packageId, _clientContext.LanguageCode);

                var (contextCreator, moduleSupplier, entryEnvironment) =
                    await PrepareExecutionComponentBase(
                        workflow.AppId,
                        workflow.AppVersion,
                        packageId,
                        componentVersions,
                        workflow,
                        Actually.No<IEnvironment<Value>>(),
                        ImmutableDictionary<string, PreloadResourceId>.Empty,
                        treasurer: treasurer);

                // A new identity is generated and stored on the span before the context exists;
                // the other paths store it after creating the execution.
                var executionId = contextCreator.CreateUniqueExecutionIdentity();

                await telemetrySpan.StoreExecution(executionId);

                var context = await contextCreator.CreateExecutionContext(
                    executionId,
                    _workflowSupplier,
                    moduleSupplier,
                    false,
                    false,
                    new AppLogger(false, _timeProvider),
                    includePreloadResources: true);

                // Create receives the workflow itself rather than an entry point, so no user entry
                // point is needed on this path.
                execution = await MachineWorkflowExecution.Create(
                    workflow,
                    context,
                    entryEnvironment);
            }
            catch (Exception ex)
            {
                telemetrySpan.Fail(ex);
                _coreTelemetry.Logger.LogError(ex, "Failed to prepare machine workflow execution for {AppId} {AppVersion}", workflow.AppId, workflow.AppVersion);
                throw;
            }
        }

        // The token reaches only the run; the preparation above cannot be cancelled.
        var result = await execution.RunAsync(cancellationToken);
        return result;
    }

    /// <summary>
    /// Builds, without running it, a machine workflow execution that starts at stepId with a
    /// caller-supplied environment. It reuses executionId instead of generating a new one. The
    /// package id is read from the current container state with no reload, and the span is created
    /// linked to originatingExecutionId.
    /// </summary>
    public async Task<IMachineWorkflowExecution> CreateMachineWorkflowExecutionFromStep(
        AppId appId,
        AppVersion appVersion,
        AppContentKey appContentKey,
        StepId stepId,
        ExecutionId executionId,
        IEnvironment<Value> initialEnvironment,
        IReadOnlyDictionary<AppId, AppVersion> componentVersions,
        IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName,
        ITreasurer? treasurer,
        ExecutionId originatingExecutionId)
    {
        using var telemetrySpan = await _coreTelemetry.CreatePrepareExecutionSpanLinkedTo(originatingExecutionId);

        try
        {
            // Item1 of the state's Apps entry for appId is taken as the package id. If there is no
            // container or no state, a ProgrammerSanityException is thrown.
            var packageId = GetCurrentClientStateContainerOrFail().TryGetState()
                .Match<ApplicationPackageId>(
                    x => x.Apps[appId].Item1,
                    () => throw new ProgrammerSanityException("Application package id not found")
                );

            var workflow = await GetWorkflow(appId, appContentKey, packageId);

            telemetrySpan.SetExecutionContext(appId, appVersion, workflow.WorkflowName, packageId, _clientContext.LanguageCode);

            // Module versions resolve from the caller's componentVersions, which this path never
            // changes.
            var moduleSupplier = GetModuleSupplier(packageId, componentVersions);

            var modules = await GetModules(workflow.Modules, moduleSupplier);

            // No inbox treasurer is passed; only the caller's treasurer reaches the context.
            var contextCreator = new ExecutionContextCreator(
                _connectorTaskExecutor,
                _clientContext,
                appId,
                appVersion,
                packageId,
                componentVersions,
                _executionStorageManager,
                modules,
                workflow.ModuleProviders,
                _httpSender,
                _themeInfoProvider,
                _preloadResourceResolver,
                preloadResourceIdByVariableName,
                _executionTreasureReferenceProvider,
                _timeProvider,
                _engineRuntimeOptionsProvider.CreateRuntimeOptions(),
                _engineRuntimeOptionsProvider.GetBuiltInModules(),
                _executionTelemetry,
                _moduleCompiler,
                null,
                treasurer);

            var context = await contextCreator.CreateExecutionContext(
                executionId,
                _workflowSupplier,
                moduleSupplier,
                false,
                false,
                new AppLogger(false, _timeProvider),
                includePreloadResources: true);

            // The extra stepId argument makes the run begin at that step, with initialEnvironment
            // as its values.
            var execution = await MachineWorkflowExecution.Create(
                workflow,
                context,
                initialEnvironment,
                stepId);

            // Stored after creation, so the span gets the identity only when the whole preparation
            // succeeded.
            await telemetrySpan.StoreExecution(context.ExecutionIdentity);

            return execution;
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _coreTelemetry.Logger.LogError(ex, "Failed to create machine workflow execution from step {StepId} for {AppId} {AppVersion}", stepId, appId, appVersion);
            throw;
        }
    }

    /// <summary>
    /// Shared final part of the app, link and inbox-task paths. It resolves the workflow's modules
    /// against the app's component versions, picks the first user entry point, and creates the user
    /// execution with throwExceptionOnUnhandledError set. It returns the execution with the preload
    /// map, the app title and the content key. The app's component version map is not changed here.
    /// </summary>
    private async ValueTask<PreparedExecution> PrepareExecutionBase(
        Workflow workflow,
        App app,
        ApplicationPackageId packageId,
        IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName,
        IEnvironment<Value> environment,
        bool shouldLog,
        IReadonlyTreasurer? readonlyTreasurer = null)
    {
        var moduleEngineSupplier = GetModuleSupplier(packageId, app.ComponentVersions);
        var modules = await GetModules(workflow.Modules, moduleEngineSupplier);
        // First throws InvalidOperationException when the workflow has no user entry point; each
        // caller catches, records and rethrows it.
        var startWorkflow =
            workflow.EntryPoints.OfType<UserEntryPoint>().First();

        // readonlyTreasurer takes the argument slot that GetPausedExecution fills with its inbox
        // treasurer; the component paths put null there.
        var executionContextCreator =
             new ExecutionContextCreator(
                 _connectorTaskExecutor,
                 _clientContext,
                 workflow.AppId,
                 workflow.AppVersion,
                 packageId,
                 app.ComponentVersions,
                 _executionStorageManager,
                 modules,
                 workflow.ModuleProviders,
                 _httpSender,
                 _themeInfoProvider,
                 _preloadResourceResolver,
                 preloadResourceIdByVariableName,
                 _executionTreasureReferenceProvider,
                 _timeProvider,
                 _engineRuntimeOptionsProvider.CreateRuntimeOptions(),
                 _engineRuntimeOptionsProvider.GetBuiltInModules(),
                 _executionTelemetry,
                 _moduleCompiler,
                 readonlyTreasurer);

        // Here the creator itself is passed, together with both suppliers and the logger; the
        // machine paths build a context first.
        var execution = await UserWorkflowExecution.Create(
            startWorkflow,
            executionContextCreator,
            _workflowSupplier,
            moduleEngineSupplier,
            new AppLogger(shouldLog, _timeProvider),
            environment,
            throwExceptionOnUnhandledError: true);

        return new PreparedExecution(execution, preloadResourceIdByVariableName, app.Title, app.ContentKey);
    }

    /// <summary>
    /// Awaited by each of the four public Prepare...Execution methods before their span starts.
    /// </summary>
    private ValueTask CleanupPreviousExecution()
    {
        return _executionStorageManager.Clean();
    }

    /// <summary>
    /// Finds an app and its package in the client state. With ensureAppIsTheLatestVersion set, the
    /// packages are reloaded first, with no way to cancel. A given version selects that exact app
    /// version and also requires a sequential architecture; with no version, the app is found by id
    /// alone. Both paths reject apps flagged with errors. Example: PrepareInboxExecution passes a
    /// version and false, so no reload happens, and a non-sequential inbox app fails with
    /// ProgrammerSanityException.
    /// </summary>
    private async Task<(App app, ApplicationPackageId appPackageId)> GetApplicationAndPackageInfo(AppId id,
        IMaybe<AppVersion> version,
        bool ensureAppIsTheLatestVersion = true)
    {
        var clientStateContainer = GetCurrentClientStateContainerOrFail();

        if (ensureAppIsTheLatestVersion)
        {
            // The state is read after the reload, so the lookups below see whatever the reload put
            // into this container.
            await _reloadService.ReloadPackages(clientStateContainer, CancellationToken.None);
        }

        if (version.TryGetValue(out var appVersion))
        {
            if (!clientStateContainer.GetState().FindAppWithVersion(new AppVersionReference(id, appVersion))
                    .TryGetValue(out var tup))
            {
                throw new AppVersionNotFoundException();
            }

            // Checked only when a version is given; the id-only path accepts any architecture.
            if (tup.app.Architecture != AppArchitectureType.Sequential)
            {
                throw new ProgrammerSanityException("Application to start was not of sequential type");
            }

            if (tup.app.HasErrors)
            {
                throw new ApplicationHasErrorsException();
            }

            return (tup.app, tup.appPackageId);
        }
        else
        {
            if (!clientStateContainer.GetState().FindApp(id).TryGetValue(out var tup))
            {
                throw new AppNotFoundException();
            }

            if (tup.app.HasErrors)
            {
                throw new ApplicationHasErrorsException();
            }

            // The two lookups return tuples of different shapes: the versioned one carries the
            // package id, and the id-only one carries the package.
            return (tup.app, tup.package.Id);
        }
    }

    /// <summary>
    /// Same as GetWorkflow, except that it looks the app up by version alone through
    /// GetAppTransient; only dev sessions in PrepareComponentExecution use it.
    /// </summary>
    private async Task<Workflow> GetWorkflowTransient(AppId appId, AppVersion version, ApplicationPackageId packageId)
    {
        var appMaybe = await _appSupplier.GetAppTransient(appId, version, packageId);

        if (!appMaybe.TryGetValue(out var app))
        {
            throw new Exception($"Failed to supply application data for app {appId}, version {version}.");
        }

        return app;
    }

    /// <summary>
    /// Asks the app supplier for the workflow by full content key. If it returns none, a plain
    /// Exception naming the app and the version is thrown.
    /// </summary>
    private async Task<Workflow> GetWorkflow(AppId appId, AppContentKey contentKey, ApplicationPackageId packageId)
    {
        var appMaybe = await _appSupplier.GetApp(appId, contentKey, packageId);

        if (!appMaybe.TryGetValue(out var app))
        {
            throw new Exception($"Failed to supply application data for app {appId}, version {contentKey.Version}.");
        }

        return app;
    }

    /// <summary>
    /// Maps each preload variable name to the resource id to use. Three checks run in order: no
    /// required reference may be downloading, every reference must have stored state, and none may
    /// be expired unless the expiry is allowed and ignoreExpiredIfAllowed is true. A workflow
    /// without preload configurations gets an empty map from the storage step.
    /// </summary>
    private async Task<IReadOnlyDictionary<string, PreloadResourceId>> GetPreloadVariables(
        AppId appId,
        IReadOnlyDictionary<AppId, AppVersion> componentVersions,
        Workflow workflow,
        bool ignoreExpiredIfAllowed)
    {
        // The full configurations are kept for the expiry checker; only reference and variable
        // name pairs go to the storage lookup.
        var preloadReferencesAndConfigurations =
            GetPreloadReferencesAndConfigurations(appId, componentVersions, workflow);

        var preloadVariablesPairedWithReference = preloadReferencesAndConfigurations
            .Select(x => (Reference: x.reference, Name: x.configuration.VariableName)).ToList();

        // Checked before storage is read, so a resource that is still downloading reports that
        // rather than not downloaded.
        if (preloadVariablesPairedWithReference.Any(pair =>
                _preloadProcessStatusManager.IsProcessingForReference(pair.Reference)))
        {
            throw new AppDependenciesIsDownloadingException(string.Empty);
        }

        var maybeResourceDict = await GetAllPreloadResourceByVariableOrNone(preloadVariablesPairedWithReference);
        if (!maybeResourceDict.TryGetValue(out var preloadResourceIdByVariableName))
        {
            throw new PreloadResourceNotDownloadedException(string.Empty);
        }

        // Trace: Expired always throws, with false. ExpiredButAllowed throws with true when
        // ignoreExpiredIfAllowed is false and returns the map when it is true. Any other state
        // returns the map.
        var expirationState = await _preloadExpirationChecker.HasAnyExpired(preloadReferencesAndConfigurations);
        if (expirationState == PreloadExpirationState.Expired
            || (expirationState == PreloadExpirationState.ExpiredButAllowed && !ignoreExpiredIfAllowed))
        {
            throw new ResourceExpiredException(expirationState == PreloadExpirationState.ExpiredButAllowed, string.Empty);
        }

        return preloadResourceIdByVariableName;
    }

    /// <summary>
    /// A module's version is read from componentVersions using an AppId with the module id's value,
    /// so the module takes its component's app version, converted through its Guid. Modules with no
    /// entry get no version. The lambda keeps the dictionary reference, so an entry added to that
    /// dictionary later is visible to lookups made after the addition.
    /// </summary>
    private ModuleVersionedSupplier GetModuleSupplier(ApplicationPackageId packageId,
        IReadOnlyDictionary<AppId, AppVersion> componentVersions)
    {
        return new ModuleVersionedSupplier(_moduleSupplier,
            packageId,
            id => componentVersions.TryGetValue(new AppId(id.Value), out var version)
                ? Actually.Yes(new ModuleVersion((Guid)version))
                : Actually.No<ModuleVersion>());
    }

    /// <summary>
    /// Runs the inbox app's source machine workflow and turns its result into inbox tasks. A
    /// non-null result value is first materialized into the execution context's treasurer, through
    /// an adapter passed as both arguments. The seeds are then processed into tasks; a null result
    /// yields an empty list.
    /// </summary>
    public async Task<IReadOnlyList<InboxTask>> CreateInboxTasks(
        AppVersionReference inboxAppReference,
        bool ignoreExpiredIfAllowed, CancellationToken cancellationToken)
    {
        var prepared = await PrepareInboxExecution(inboxAppReference, ignoreExpiredIfAllowed);
        var result = await prepared.Execution.RunAsync(cancellationToken);

        if (result?.Value is not null)
        {
            var adapter = new StorageToTreasureAdapter(prepared.Context.Treasurer);
            await ValueMaterializer.Materialize(result.Value.Value, adapter, adapter);
        }

        // The app id and version come from the resolved inbox app, not from inboxAppReference.
        return await CreateInboxTasksFromResult(result, prepared.Context, prepared.Config, prepared.Inbox.AppId, prepared.Inbox.VersionId, cancellationToken);
    }

    /// <summary>
    /// Builds, without running it, the machine execution for the first embedded workflow that has
    /// an inbox item configuration. It uses the app version pinned in inboxAppReference, with no
    /// package reload. Preload variables are checked as for user executions, and the execution
    /// treasurer wraps both the preload map and a new inbox task treasurer. The result bundles the
    /// execution, its context, the item configuration and the app for CreateInboxTasks.
    /// </summary>
    private async Task<PreparedInboxExecution> PrepareInboxExecution(AppVersionReference inboxAppReference,
        bool ignoreExpiredIfAllowed)
    {
        using var telemetrySpan = _coreTelemetry.CreatePrepareExecutionSpan();

        try
        {
            // Passing false skips the package reload, so the state must already hold this exact
            // version.
            var (inbox, packageId) =
                await GetApplicationAndPackageInfo(
                    inboxAppReference.AppId,
                    Actually.Yes(inboxAppReference.AppVersion),
                    false); //We do not attempt to update to the latest version of an Inbox app. Each user should run the app with the version it is configured with in the Inbox definition

            var workflow = await GetWorkflow(inbox.AppId, inbox.ContentKey, packageId);

            telemetrySpan.SetExecutionContext(inbox.AppId, inbox.VersionId, inbox.Title, packageId, _clientContext.LanguageCode);

            // Only the execution uses the embedded workflow; modules, module providers and preload
            // configurations below come from the outer workflow.
            var machineWorkflow = workflow.EmbeddedWorkflows.FirstOrDefault(w => w.InboxItemConfiguration != null);
            if (machineWorkflow is null)
            {
                throw new InvalidOperationException(
                    $"Could not find an inbox source workflow in the {workflow.AppId}, version {workflow.AppVersion}");
            }

            // The FirstOrDefault predicate above only matches workflows whose configuration is not
            // null.
            var config = machineWorkflow.InboxItemConfiguration!;

            var inboxTreasurer =
                await _storageWriter.CreateInboxTaskTreasurer(new AppVersionReference(inbox.AppId, inbox.VersionId));
            var preloadResourceIdByVariableName =
                await GetPreloadVariables(inbox.AppId, inbox.ComponentVersions, workflow, ignoreExpiredIfAllowed);
            // Built from the checked preload map, so preload values and inbox attachments go
            // through one treasurer.
            var treasurer =
                await _executionStorageManager.CreateInboxTasksExecutionTreasurer(preloadResourceIdByVariableName,
                    inboxTreasurer);

            // ToDictionary passes a copy, so PrepareExecutionComponentBase writes the app's own
            // version into the copy and leaves inbox.ComponentVersions unchanged.
            var (contextCreator, moduleSupplier, entryEnvironment) = await PrepareExecutionComponentBase(
                inbox.AppId,
                inbox.VersionId,
                packageId,
                inbox.ComponentVersions.ToDictionary(),
                workflow,
                Actually.No<IEnvironment<Value>>(),
                treasurer: treasurer,
                preloadResourceByVariableName: preloadResourceIdByVariableName);

            var executionId = contextCreator.CreateUniqueExecutionIdentity();

            var context = await contextCreator.CreateExecutionContext(
                executionId,
                _workflowSupplier,
                moduleSupplier,
                false,
                false,
                new AppLogger(false, _timeProvider),
                includePreloadResources: true);

            // The embedded workflow runs with no entry environment, because
            // PrepareExecutionComponentBase was given none.
            var execution = await MachineWorkflowExecution.Create(
                machineWorkflow,
                context,
                entryEnvironment);

            await telemetrySpan.StoreExecution(context.ExecutionIdentity);

            return new PreparedInboxExecution(execution, context, config, inbox);
        }
        catch (Exception ex)
        {
            telemetrySpan.Fail(ex);
            _coreTelemetry.Logger.LogError(ex, "Failed to prepare inbox execution for {AppId} {AppVersion}", inboxAppReference.AppId, inboxAppReference.AppVersion);
            throw;
        }
    }

    /// <summary>
    /// Expects the run's value to be a record whose seeds field holds a sequence of records, one
    /// task per record. A null result, a null value or a value that is not a record yields an empty
    /// list. Each row is evaluated by a NestedEnvironmentProcessor with the app's runtime modules
    /// and base runtime options.
    /// </summary>
    private async ValueTask<IReadOnlyList<InboxTask>> CreateInboxTasksFromResult(
        MachineWorkflowExecution.RunResult? result,
        IExecutionContext context,
        InboxItemConfiguration config,
        AppId appId,
        AppVersion appVersion,
        CancellationToken cancellationToken)
    {
        if (result?.Value is null)
        {
            return [];
        }

        if (!result.Value.Value.IsRecord(out var rec))
        {
            return [];
        }

        // Read by indexing with no presence check, so the record is expected to have a seeds
        // field.
        var seeds = rec["seeds"];

        // Modules are taken from the execution's runtime context for this app, so templates can
        // call the same modules the workflow used.
        var modules = context.FlowScriptContext.GetRuntimeModules(appId);
        var runtimeOptions = context.FlowScriptContext.BaseRuntimeOptions;

        // Builds one task from a row. The item key is resolved from the row value itself, while
        // the title, description, priority and timestamp templates are evaluated in the row's
        // evaluation environment.
        async ValueTask<InboxTask> InboxTaskProcessor(
            Value rowValue,
            EvaluationEnvironment evaluationEnvironment,
            int index)
        {
            // A key that does not resolve, or resolves to something that is not text, becomes an
            // empty key; a numeric key value, for example, is not turned into text.
            var maybeItemKey = config.ItemKey.TryResolveValue(rowValue);
            var itemKey =
                (maybeItemKey.Otherwise(ValueFactory.Instance.Null)
                    .IsText(out var itemKeyText)
                    ? itemKeyText
                    : string.Empty);

            var title = await config.TitleTemplate.ResolveToString(evaluationEnvironment, modules, runtimeOptions);
            var description = await config.DescriptionTemplate.ResolveToString(evaluationEnvironment, modules, runtimeOptions);
            var isPriority = await config.IsPriorityTemplate.IsTruthy(evaluationEnvironment);
            var timestamp = await config.TimestampTemplate.ResolveToString(evaluationEnvironment, modules, runtimeOptions, true);

            // Timestamp text that DateTimeOffset cannot parse with the invariant culture falls
            // back to the time provider's current local time.
            var stampDate = DateTimeOffset.TryParse(timestamp, CultureInfo.InvariantCulture, out var parsedTimestamp)
                ? parsedTimestamp
                : _timeProvider.GetLocalNow();

            return new InboxTask(
                new InboxTaskMetadata(
                    itemKey,
                    stampDate,
                    title,
                    description,
                    isPriority,
                    false),
                rowValue
            );
        }

        // The processor calls InboxTaskProcessor once for each record in the sequence.
        var envProcessor = new NestedEnvironmentProcessor<InboxTask>(InboxTaskProcessor);

        try
        {
            // The sequence is evaluated in a fresh environment with no caller values, not in the
            // run's final environment.
            var sequenceEnv = await CreateInitialEnvironment(Actually.No<IEnvironment<Value>>());

            var tasks = await envProcessor.ProcessSequenceOfRecords(seeds, sequenceEnv,
                modules, context.FlowScriptContext.BaseRuntimeOptions, ct: cancellationToken);

            // If cancellation is noticed after processing, all tasks built so far are dropped
            // rather than returning a partial list.
            return cancellationToken.IsCancellationRequested ? [] : tasks;
        }
        catch (Exception e)
        {
            // Logged here because there is no span on this path; the exception is still rethrown
            // to the caller.
            _coreTelemetry.Logger.LogError(e,
                "Failed to create inbox task for app {AppId}, version {AppVersion}",
                appId, appVersion);

            throw;
        }
    }

    /// <summary>
    /// Holds what CreateInboxTasks needs after the run: the context for its treasurer and runtime
    /// modules, the configuration for the templates, and the app for its id and version.
    /// </summary>
    private sealed record PreparedInboxExecution(
        MachineWorkflowExecution Execution,
        IExecutionContext Context,
        InboxItemConfiguration Config,
        App Inbox);

    /// <summary>
    /// Callers deconstruct this into the context creator, the module supplier and the initial
    /// environment.
    /// </summary>
    private readonly record struct PrepareExecutionComponentParameters(
        ExecutionContextCreator ExecutionContextCreator,
        IModuleVersionedSupplier ModuleVersionedSupplier,
        IEnvironment<Value> Environment);

    /// <summary>
    /// Shared setup for the component and machine paths. It builds the module supplier and the
    /// modules, builds the initial environment from the optional one, and writes appVersion into
    /// componentVersions under appId before the context creator receives the dictionary. That write
    /// changes the caller's dictionary: a map holding only some component gains an entry for the
    /// app itself. The context uses workflow.AppId and workflow.AppVersion, and no inbox treasurer.
    /// </summary>
    private async Task<PrepareExecutionComponentParameters> PrepareExecutionComponentBase(
        AppId appId,
        AppVersion appVersion,
        ApplicationPackageId packageId,
        Dictionary<AppId, AppVersion> componentVersions,
        Workflow workflow,
        IMaybe<IEnvironment<Value>> environment,
        IReadOnlyDictionary<string, PreloadResourceId> preloadResourceByVariableName,
        ITreasurer? treasurer = null)
    {
        var moduleSupplier = GetModuleSupplier(packageId, componentVersions);
        var modules = await GetModules(workflow.Modules, moduleSupplier);
        var environmentForExecution = await CreateInitialEnvironment(environment);

        // Done after the modules are fetched, so this entry does not affect the module lookups
        // above, though later lookups through moduleSupplier see it.
        componentVersions[appId] = appVersion;

        var contextCreator =
            new ExecutionContextCreator(
                _connectorTaskExecutor,
                _clientContext,
                workflow.AppId,
                workflow.AppVersion,
                packageId,
                componentVersions,
                _executionStorageManager,
                modules,
                workflow.ModuleProviders,
                _httpSender,
                _themeInfoProvider,
                _preloadResourceResolver,
                preloadResourceByVariableName,
                _executionTreasureReferenceProvider,
                _timeProvider,
                _engineRuntimeOptionsProvider.CreateRuntimeOptions(),
                _engineRuntimeOptionsProvider.GetBuiltInModules(),
                _executionTelemetry,
                _moduleCompiler,
                null,
                treasurer);

        return new PrepareExecutionComponentParameters(contextCreator, moduleSupplier, environmentForExecution);
    }

    /// <summary>
    /// Reads the task data stored under key through a treasurer built from the preload map and the
    /// inbox treasurer, and turns it into the initial environment. Missing data throws
    /// ProgrammerSanityException, since a task being resumed is expected to have stored data.
    /// </summary>
    private async Task<IEnvironment<Value>> CreateEnvironmentForInboxTask(
        AppVersionReference inboxAppReference, string key, IInboxTreasurer attachmentWriter,
        IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName)
    {
        var treasurerForTaskData =
            await _executionStorageManager.CreateInboxTasksExecutionTreasurer(preloadResourceIdByVariableName,
                attachmentWriter);
        var maybeValue = await _storageReader.GetTaskData(inboxAppReference, key, treasurerForTaskData);

        if (maybeValue.IsNone())
        {
            throw new ProgrammerSanityException("Expected task data to be stored for task");
        }

        return await CreateInitialEnvironment(maybeValue.Select(x => x.ToEnvironment()));
    }

    /// <summary>
    /// Creates one reference per preload configuration from the app id, the configuration's
    /// component and that component's version. A component absent from componentVersions still gets
    /// a reference, with a version built from Guid.Empty.
    /// </summary>
    private static List<(PreloadReference reference, PreloadResourceConfiguration configuration)> GetPreloadReferencesAndConfigurations(
        AppId appId,
        IReadOnlyDictionary<AppId, AppVersion> componentVersions,
        Workflow workflow)
    {
        return workflow.PreloadResourceConfigurations.Select(configuration =>
            (new PreloadReference(
                    appId,
                    configuration.ComponentId,
                    componentVersions.TryGetValue(configuration.ComponentId, out var componentVersion)
                        ? componentVersion
                        : new AppVersion(Guid.Empty)),
                configuration)
        ).ToList();
    }

    /// <summary>
    /// All or nothing: an empty list yields an empty map without touching storage, and a missing
    /// state collection or any reference without stored state yields none. Each variable maps to
    /// its reference's latest resource id. Two entries with the same variable name make
    /// Dictionary.Add throw ArgumentException.
    /// </summary>
    private async ValueTask<IMaybe<IReadOnlyDictionary<string, PreloadResourceId>>>
        GetAllPreloadResourceByVariableOrNone(
            List<(PreloadReference Reference, string VariableName)> variableNameByReference)
    {
        if (variableNameByReference.Count == 0)
        {
            return new Some<IReadOnlyDictionary<string, PreloadResourceId>>(
                ImmutableDictionary<string, PreloadResourceId>.Empty);
        }

        if (!(await _preloadStorageProvider.GetPreloadStateStorage().ReadStateCollection()).TryGetValue(
                out var preloadStateDict))
        {
            return new None<IReadOnlyDictionary<string, PreloadResourceId>>();
        }

        var resourceByVariableName = new Dictionary<string, PreloadResourceId>(variableNameByReference.Count);
        foreach (var (reference, variableName) in variableNameByReference)
        {
            if (!preloadStateDict.PreloadStates.TryGetValue(reference, out var preloadedState))
            {
                return new None<IReadOnlyDictionary<string, PreloadResourceId>>();
            }

            resourceByVariableName.Add(variableName, preloadedState.LatestResourceId);
        }

        return new Some<IReadOnlyDictionary<string, PreloadResourceId>>(resourceByVariableName);
    }

    /// <summary>
    /// Used where a container must exist; if the factory yields none, a ProgrammerSanityException
    /// is thrown.
    /// </summary>
    private IClientStateContainer GetCurrentClientStateContainerOrFail()
    {
        return _getClientStateContainer.Invoke()
            .Otherwise(() => throw new ProgrammerSanityException("No container found."));
    }

    /// <summary>
    /// Fetches each listed module through the versioned supplier, one at a time in dictionary
    /// order, and names it after its key. Modules the supplier does not return are dropped, so a
    /// missing module shortens the list rather than failing.
    /// </summary>
    private static async Task<IReadOnlyList<FlowScriptModule>> GetModules(
        IReadOnlyDictionary<string, ModuleId> modules, IModuleVersionedSupplier moduleVersionedSupplier)
    {
        if (modules.Count == 0)
        {
            return [];
        }

        return await modules
            .ToAsyncEnumerable()
            .SelectAwaitWithoutCancellation(x => ToModule(x.Key, x.Value, moduleVersionedSupplier))
            .Where(m => m.IsSome())
            .Select(m => m.TryGetValue(out var flowScriptModule) ? flowScriptModule : null!)
            .ToListAsync();
    }

    /// <summary>
    /// Returns the supplied module with Name replaced by the key it was listed under. For example,
    /// an entry keyed "helpers" yields a module named "helpers" whatever its stored name. None
    /// passes through as none.
    /// </summary>
    private static async ValueTask<IMaybe<FlowScriptModule>> ToModule(
        string name,
        Guid guid,
        IModuleVersionedSupplier supplier)
    {
        return (await supplier.GetModule(new ModuleId(guid))).Select(x => x with { Name = name });
    }
}
