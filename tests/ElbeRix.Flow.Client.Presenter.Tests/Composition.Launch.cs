/*
 * Builds Client.Core's ExecutionService and JobManager for whichever environment is open, with
 * storage under the composition's Folder and keys from the current session. The InboxStorage it
 * creates is also stored in Inboxes for callers that build an inbox service afterwards.
 * CreateApplicationLauncher either builds those services itself or takes ones already made.
 * OpenHome passes its own, so the launcher and the inbox work on the same job manager. Both
 * methods read the session and job container from ApplicationState, so an environment must already
 * be open.
 */
using Client.Core;
using Client.Core.Applications;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Core.Modules;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using Client.Core.Telemetry;
using Client.Core.Tests;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime.Lib;
using Telemetry;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// Client.Core's execution service and job manager of the open environment over the stand-in, with
    /// storage in the composition's folder; the connector calls (unless a connector task executor is given), script HTTP and
    /// device functions that the starts under test never reach are left unanswered.
    /// </summary>
    public async Task<(ExecutionService Executions, JobManager Jobs, ReloadService Reload, EngineRuntimeOptionsProvider Runtime)> CreateExecutions(IConnectorTaskExecutor? connectorTasks = null)
    {
        // The path is fixed per composition, so repeated calls, and OpenMyData, read and write the
        // same stored data.
        var storage = IOFilePersistentStorage.Create(Path.Combine(Folder, "storage"));
        // Each storage below is partitioned by the key this provider derives from the current
        // session.
        var keys = new EnvironmentKeyProvider(ApplicationState.GetSessionStateReader);
        var cancellation = new GlobalCancellationState();
        var cloud = new CloudRequests();
        var reload = new ReloadService(Channel, cloud, Resolver.GetCurrentLanguageCode);
        var libraryItems = new LibraryItemStorage(storage, keys);
        var downloads = new LibraryItemDownloadService(libraryItems, Channel, cloud, new AsyncResourceManager<LibraryDownloadCompositeKey>());
        var appSupplier = new AppSupplier(libraryItems, new SequentialAppStreamReader(new JsonPackingKit()), new NavAppWorkflowStreamReader(), downloads, cancellation);
        var queued = new QueuedExecutionStorageManager(new QueuedExecutionStorageProvider(storage, keys), TimeProvider.System);
        var preloads = new PreloadStorageProvider(storage, keys);
        var treasures = new TreasureDownloadService(Channel, new EnvironmentRequests());
        // Inboxes is overwritten on every call, so it always refers to the inbox storage of the
        // most recent call.
        var inbox = Inboxes = new InboxStorage(storage, keys, treasures);
        var spans = new ExecutionSpanStorage();
        var telemetry = FlowTelemetryBuilder.CreateFlowTelemetry(new FlowTelemetrySession(), new TelemetryOrganizationProvider());
        var runtime = new EngineRuntimeOptionsProvider(new FlowScriptLocalStorageProvider(storage, keys), Fake.Of<IDeviceSessionInfoModuleProvider>());
        // The client context always reports language "en", a JsonPackingKit writer and a web
        // client type.
        var executions = new ExecutionService(
            Fake.Of<IClientContext>(("LanguageCode", "en"), ("Writer", new JsonPackingKit()), ("ClientType", ClientType.Web)),
            ApplicationState.GetClientContainer, appSupplier, connectorTasks ?? Fake.Of<IConnectorTaskExecutor>(), new WorkflowSupplier(appSupplier),
            new ExecutionStorageManager(ApplicationState.GetSessionStateReader, ApplicationState.GetJobContainer, storage,
                await TreasureVaultProvider.Create(), treasures, preloads, queued),
            reload, new ModuleSupplier(downloads, ApplicationState.GetClientContainer, cancellation), Fake.Of<IHttpSender>(),
            Fake.Of<IThemeInfoProvider>(("GetTheme", ValueTask.FromResult(ClientTheme.Default))), new NullPreloadResourceResolver(), preloads,
            new PreloadProcessStatusManager(), new PreloadExpirationChecker(preloads, TimeProvider.System), queued, TimeProvider.System, inbox, inbox,
            runtime, new CoreTelemetry(telemetry, spans), new ExecutionTelemetry(telemetry, spans), new FlowScriptModuleCompiler(runtime.GetBuiltInModules));
        // Throws when no environment is open, because the job manager needs the open environment's
        // job container.
        var jobs = new JobManager(ApplicationState.GetJobContainer().Otherwise(() => throw new InvalidOperationException("No environment is open.")),
            executions, queued, Fake.Of<IQueuedExecutionScheduler>(), inbox, inbox);
        return (executions, jobs, reload, runtime);
    }

    /// <summary>
    /// The launcher as 011's CreateApplicationLauncher builds it for the open environment.
    /// </summary>
    public async Task<(ApplicationLauncher Launcher, JobManager Jobs)> CreateApplicationLauncher(IConnectorTaskExecutor? connectorTasks = null) =>
        CreateApplicationLauncher(await CreateExecutions(connectorTasks));

    public (ApplicationLauncher Launcher, JobManager Jobs) CreateApplicationLauncher(
        (ExecutionService Executions, JobManager Jobs, ReloadService Reload, EngineRuntimeOptionsProvider Runtime) services)
    {
        var (executions, jobs, reload, runtime) = services;
        // The key is read at call time, so the recent-application service below belongs to the
        // environment open now.
        var key = new EnvironmentKeyProvider(ApplicationState.GetSessionStateReader).GetCurrentEnvironmentKey();
        // This RecentApplicationService is a separate instance from the one in HomeServices, but
        // both are built over the same StoredSettings and key.
        var service = new ApplicationService(
            new SequentialAppService(ApplicationState, executions, jobs, Actually.No<IExecutionRunState>(), Resolver, runtime),
            new NavAppService(Resolver, ApplicationState, reload, () => { }),
            new RecentApplicationService(StoredSettings, key), Failures);
        // The job manager is returned unchanged, so callers can watch the jobs that launches
        // create.
        return (new ApplicationLauncher(service, CreateLaunchErrorDispatcher(), Failures), jobs);
    }
}
