/*
 * Builds the My Data and sync-work presenters for tests over one signed-in environment. OpenMyData
 * signs in, opens LocalServer.NorthwindProd and writes the package list the server returns into
 * the client state. It then builds the preload and queued-execution services over storage in the
 * composition's Folder. Machine runs, both preload components and queued executions, go through
 * ConnectorRuns. ConnectorRuns is a small IExecutionService that walks a workflow's leading
 * machine steps and calls each step's connector task over the session's channel. Queue writes a
 * pending queued execution straight into group storage for the scheduler, Connectivity lets a test
 * change the reported network status, and each Create*Presenter method takes the one
 * MyDataServices.
 */
using System.Text.Json;
using Client.Core;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.HomeNav;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Tests;

/// <summary>
/// The environment's preload and queued-execution services as 011 builds them, over Client.Core, its
/// storages in the composition's folder and the server stand-in. Client.Core's ExecutionService still
/// lacks its telemetry, module compiler and module supplier, so machine runs (a preload component, a
/// queued execution) go through <see cref="ConnectorRuns"/>: each machine step of the workflow calls its
/// connector task through Client.Core's connector executor.
/// </summary>
public sealed partial class Composition
{
    /// <summary>
    /// Keeps every service of one OpenMyData call together, so presenters built from it share the
    /// same storages, scheduler and connectivity.
    /// </summary>
    public sealed record MyDataServices(
        IClientStateContainer Client,
        QueuedExecutionStorageProvider QueuedStorage,
        QueuedExecutionStorageManager QueuedExecutionStorageManager,
        QueuedExecutionService QueuedExecutionService,
        QueuedExecutionScheduler QueuedExecutionScheduler,
        Connectivity Connectivity,
        PreloadConfigurationService PreloadConfiguration,
        PreloadStorageProvider PreloadStorage,
        PreloadService PreloadService,
        PreloadExpirationCheckScheduler Scheduler);

    /// <summary>
    /// Signs Ann in, opens Northwind's Prod environment with the packages the server lists, and
    /// builds the environment's services.
    /// </summary>
    public async Task<MyDataServices> OpenMyData()
    {
        // The channel is bound to the opened session, so both package downloads and connector
        // calls use it.
        var channel = LocalServer.Channel(await OpenNorthwindProd());
        var client = ApplicationState.GetClientContainer().Otherwise(() => throw new InvalidOperationException("No environment."));
        // Packages are listed in "en" and written into the client container before any service is
        // built over it. The response is disposed once they are stored.
        using (var response = await channel.Get(new CloudRequests().ListAppPackages("en"), CancellationToken.None))
        {
            // Throws "No packages." when the response has no content; the packages! below assumes
            // the body deserializes to a non-null container.
            var packages = await JsonSerializer.DeserializeAsync(response.Content.Otherwise(() => throw new InvalidOperationException("No packages.")),
                ClientCoreJsonContext.Default.ResponseContainerDtoAppPackageDto);
            await client.PutAppPackages(packages!.Data.Select(package => package.ToApplication()));
        }

        // This is the same folder path CreateExecutions uses, so both compositions of one test see
        // the same stored data.
        var storage = IOFilePersistentStorage.Create(Path.Combine(Folder, "storage"));
        var environmentKey = new EnvironmentKeyProvider(() => ApplicationState.GetSessionStateReader());
        var cancellation = new GlobalCancellationState();
        // Two LibraryItemStorage instances are built over the same storage and key, one for
        // reading apps and one for downloads.
        var apps = new AppSupplier(new LibraryItemStorage(storage, environmentKey), new SequentialAppStreamReader(new JsonPackingKit()),
            new NavAppWorkflowStreamReader(), new LibraryItemDownloadService(new LibraryItemStorage(storage, environmentKey), channel, new CloudRequests(),
                new AsyncResourceManager<LibraryDownloadCompositeKey>()), cancellation);
        // One ConnectorRuns instance is passed both to the queued-execution runner factory and to
        // the preload processer, so both kinds of machine run share one connector executor.
        var runs = new ConnectorRuns(channel, apps);
        var queuedStorage = new QueuedExecutionStorageProvider(storage, environmentKey);
        var queuedManager = new QueuedExecutionStorageManager(queuedStorage, TimeProvider.System);
        // This instance is also returned in MyDataServices, so a test calling Set on it changes
        // the status the scheduler was given.
        var connectivity = new Connectivity();
        var scheduler = new QueuedExecutionScheduler(new QueuedExecutionRunnerFactory(runs, Fake.Of<IExecutionStorageManager>(), queuedManager), connectivity, cancellation);
        var preloadStorage = new PreloadStorageProvider(storage, environmentKey);
        var configuration = new PreloadConfigurationService(apps, () => ApplicationState.GetClientContainer());
        var statusManager = new PreloadProcessStatusManager();
        // The preload service reads the client container fetched above and stores preload state in
        // the same PreloadStorageProvider that is returned to callers.
        var preloadService = new PreloadService(configuration, statusManager, client, preloadStorage.GetPreloadStateStorage(),
            new PreloadExpirationChecker(preloadStorage, TimeProvider.System),
            new PreloadProcesser(statusManager, new PreloadApplicationEventHandler(), apps, preloadStorage, new TreasureDownloadService(channel, new EnvironmentRequests()),
                runs, queuedManager, ApplicationState.GetJobContainer().Otherwise(() => throw new InvalidOperationException("No jobs.")), TimeProvider.System),
            cancellation);
        // The expiration-check scheduler runs the preload service on its own BackgroundTaskRunner.
        return new MyDataServices(client, queuedStorage, queuedManager, new QueuedExecutionService(scheduler, queuedManager), scheduler, connectivity, configuration, preloadStorage,
            preloadService, new PreloadExpirationCheckScheduler(cancellation, TimeProvider.System, preloadService, new BackgroundTaskRunner()));
    }

    /// <summary>
    /// The device's connection as the host reports it; online at first.
    /// </summary>
    public sealed class Connectivity : IInternetStatusProvider
    {
        /// <summary>
        /// Starts as StableOnline until a test calls Set.
        /// </summary>
        private NetworkStatus _status = NetworkStatus.StableOnline;

        public event EventHandler<NetworkStatus>? StatusChanged;

        public NetworkStatus GetCurrentStatus() => _status;

        /// <summary>
        /// The status is stored before the event is raised, so handlers that call GetCurrentStatus
        /// see the new value. The event is raised even when the status does not change.
        /// </summary>
        public void Set(NetworkStatus status)
        {
            _status = status;
            StatusChanged?.Invoke(this, status);
        }
    }

    public MyDataViewPresenter CreateMyDataViewPresenter(MyDataServices services) =>
        new(new MyDataViewBridge(ApplicationState, services.QueuedExecutionStorageManager), Ui, Actions);

    public LocalDataViewPresenter CreateLocalDataViewPresenter(MyDataServices services)
    {
        // One bridge instance fills both bridge parameters; the reference-change listener and
        // scheduler come from the same services as the preload data.
        var bridge = new LocalDataViewBridge(ApplicationState, services.PreloadConfiguration, services.PreloadService);
        return new LocalDataViewPresenter(bridge, bridge, Ui, new PreloadReferenceChangeListener(services.PreloadService), services.Scheduler, Actions);
    }

    public LocalDataContentViewPresenter CreateLocalDataContentViewPresenter(MyDataServices services, AppId app)
    {
        // The content view is scoped to one app and reads its preload state from the shared
        // preload storage.
        var bridge = new LocalDataContentViewBridge(app, services.PreloadConfiguration, ApplicationState, services.PreloadStorage.GetPreloadStateStorage(), services.PreloadService);
        return new LocalDataContentViewPresenter(bridge, bridge, Ui, new PreloadReferenceChangeListener(services.PreloadService), Resolver, services.Scheduler, Actions);
    }

    /// <summary>
    /// The sync-work view lists executions through the same QueuedExecutionService the scheduler
    /// runs.
    /// </summary>
    public SyncWorkViewPresenter CreateSyncWorkViewPresenter(MyDataServices services) =>
        new(new SyncWorkViewBridge(services.Client, services.QueuedExecutionService), Ui);

    public SyncWorkContentViewPresenter CreateSyncWorkContentViewPresenter(MyDataServices services, ExecutionId execution)
    {
        // The bridge is scoped to one execution id, which Queue returns for this purpose.
        var bridge = new SyncWorkContentViewBridge(services.Client, execution, services.QueuedExecutionService, Failures);
        return new SyncWorkContentViewPresenter(bridge, bridge, Ui, Resolver, Dialogs, Actions);
    }

    /// <summary>
    /// Queues one execution of the app from the step, with the values, as a finished offline run
    /// leaves it in Client.Core's storage, and hands its group to the scheduler.
    /// </summary>
    public static async Task<ExecutionId> Queue(MyDataServices services, App app, StepId start, string name, Dictionary<string, Value> values)
    {
        // A new id is made on every call, so each call creates its own group storage and never
        // adds to an existing one.
        var execution = new ExecutionId(Guid.NewGuid());
        var group = services.QueuedStorage.GetGroupStorage(execution);
        // The entity starts Pending, stamped with the local time now, with no further data.
        var queued = new QueuedExecutionEntity(new QueuedExecutionId(Guid.NewGuid()), name, start, DateTimeOffset.Now, null,
            QueuedExecutionEntityStatus.Pending, null, [], null, null);
        // The group state is written before the execution. It carries the app's identity, version,
        // title, component versions and content key, with no preload resources.
        await group.AddOrUpdateGroupState(new QueuedExecutionGroupEntity(app.AppId, app.VersionId, app.Title, System.Collections.Immutable.ImmutableDictionary.ToImmutableDictionary(app.ComponentVersions),
            System.Collections.Immutable.ImmutableDictionary<string, PreloadResourceId>.Empty, [], app.ContentKey));
        await group.AddOrUpdateQueuedExecution(queued);
        // The values are stored under the queued entity's id, which is why the entity has to be
        // added first.
        await group.AddQueuedExecutionData(queued.Id, new DictionaryEnvironment<Value>(values), Fake.Of<ITreasurer>());
        return execution;
    }

    /// <summary>
    /// Machine runs that call the connector task of each machine step in a row from the start, with
    /// the step's arguments read as variables; an end step's result that names a variable is returned.
    /// </summary>
    private sealed class ConnectorRuns(IRemoteChannel channel, IAppSupplier apps) : IExecutionService
    {
        /// <summary>
        /// This member, like the other preparation and inbox members, throws NotSupportedException,
        /// so only the two machine-run members can be used on this instance.
        /// </summary>
        public ValueTask<PreparedExecution> PrepareAppExecution(AppId appId, IMaybe<AppVersion> appVersion, IMaybe<IEnvironment<Value>> environment, bool shouldLog,
            bool ignoreExpiredIfAllowed, IReadonlyTreasurer? readonlyTreasurer = null) => throw new NotSupportedException();
        public ValueTask<PreparedExecution> PrepareInboxTaskExecution(AppVersionReference inboxAppReference, string key, bool ignoreExpiredIfAllowed) => throw new NotSupportedException();
        public ValueTask<PreparedExecution> PrepareComponentExecution(ApplicationPackageId packageId, AppId appId, AppContentKey contentKey,
            IMaybe<IEnvironment<Value>> environment, Dictionary<AppId, AppVersion> componentVersions) => throw new NotSupportedException();
        public ValueTask<PausedExecution> GetPausedExecution(LocalRunningJobState localJob) => throw new NotSupportedException();
        public Task<IReadOnlyList<global::Client.Core.Inbox.InboxTask>> CreateInboxTasks(AppVersionReference inboxAppReference, bool ignoreExpiredIfAllowed,
            CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// One executor is built per ConnectorRuns from its channel and shared by every Run it
        /// creates.
        /// </summary>
        private readonly ConnectorTaskExecutorService _connectors = CreateConnectorTasks(channel);

        /// <summary>
        /// Runs from the workflow's first machine step with no start step and an empty variable
        /// set; the package id is the one the caller gives.
        /// </summary>
        public Task<MachineWorkflowExecution.RunResult?> ExecuteMachineWorkflowExecutionWithResult(ApplicationPackageId packageId,
            Dictionary<AppId, AppVersion> componentVersions, Workflow workflow, ITreasurer? treasurer, CancellationToken cancellationToken) =>
            new Run(this, packageId, workflow, null, []).RunAsync(cancellationToken);

        /// <summary>
        /// The app is loaded by id and content key under LocalServer.FieldService; appVersion and
        /// the other arguments are not used. The initial environment is copied into the run's
        /// variables.
        /// </summary>
        public async Task<IMachineWorkflowExecution> CreateMachineWorkflowExecutionFromStep(AppId appId, AppVersion appVersion, AppContentKey appContentKey,
            StepId stepId, ExecutionId executionId, IEnvironment<Value> initialEnvironment, IReadOnlyDictionary<AppId, AppVersion> componentVersions,
            IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName, ITreasurer? treasurer, ExecutionId originatingExecutionId) =>
            new Run(this, LocalServer.FieldService, (await apps.GetApp(appId, appContentKey, LocalServer.FieldService)).Otherwise(() => throw new InvalidOperationException("No app.")),
                stepId, initialEnvironment.ToDictionary());

        private sealed class Run(ConnectorRuns runs, ApplicationPackageId packageId, Workflow workflow, StepId? start, Dictionary<string, Value> variables) : IMachineWorkflowExecution
        {
            public async Task<MachineWorkflowExecution.RunResult?> RunAsync(CancellationToken cancellationToken)
            {
                var context = Fake.Of<IExecutionContext>(("PackageId", packageId), ("Treasurer", Fake.Of<ITreasurer>()));
                // Skips to the start step, if one is given, then to the first machine step, and
                // runs only the unbroken run of machine steps after it. For example, with steps
                // [S1, M1, M2, E, M3] and start S1, M1 and M2 run and M3 does not.
                foreach (var step in workflow.AllSteps.SkipWhile(step => start is { } id && step.Id != id).SkipWhile(step => step is not MachineStep).TakeWhile(step => step is MachineStep).Cast<MachineStep>())
                {
                    // Each argument maps a parameter name to a variable name; the lookup throws
                    // KeyNotFoundException if that variable is not set.
                    var arguments = step.Arguments.ToDictionary(argument => argument.Key, argument => variables[argument.Value]);
                    // Results are written back into the variables, so a later machine step can
                    // read an earlier step's output.
                    foreach (var (name, value) in await runs._connectors.ExecuteAsync(context, workflow.AppId, workflow.AppVersion, step.ConnectorId.ToMaybe(), step.Modules,
                                 step.TaskId, false, arguments, cancellationToken))
                        variables[name] = value;
                }
                // Only the first end step is used. Its result is returned when it names a variable
                // that is set; otherwise the run yields null.
                return workflow.AllSteps.OfType<EndStep>().FirstOrDefault()?.Result is { } result && variables.TryGetValue(result, out var resultValue)
                    ? new MachineWorkflowExecution.RunResult(resultValue) : null;
            }
        }
    }
}
