/*
 * Assembles the shared client services from a platform-supplied storage factory and an
 * IInjectorResolver, awaiting storage first because the application state container and most
 * storage-backed services are built over it. Objects are built in dependency order and passed to
 * CompositionService by name. Some, such as the clock, memory cache, remote channel and global
 * cancellation state, are created once and given to several consumers, so those consumers share
 * state. Session-dependent services receive the state container's getters as delegates and read
 * the current session when they call them. The cycle between the queued-execution sync state and
 * its scheduler is closed by a Connect call once both exist.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Client.Core;
using Client.Core.Authentication;
using Client.Core.Execution;
using Client.Core.Login;
using Client.Core.Modules;
using Client.Core.Network;
using Client.Core.Network.Edge;
using Client.Core.Network.Endpoints;
using Client.Core.Network.Resilience;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Core.Telemetry;
using Client.Glossary;
using Client.Shared.FlexboxEngine;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib.Cryptography;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Scanner;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Strings;
using Client.Core.Applications;
using Client.Core.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Branding;
using ElbeRix.Flow.Client.Presenter.Impl.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Languages;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Flow.Client.Presenter.Impl.Org;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Telemetry;

namespace Client.Shared.Composition;

/// <summary>
/// Builds every shared client service in dependency order and hands them to the service container.
/// Most objects are created once and shared, so the remote channel, memory cache, clock and
/// background runner are the same instances throughout.
/// </summary>
public static class CompositionServiceFactory
{
    /// <summary>
    /// Awaits two asynchronous steps, the storage and the treasure vault provider, and builds
    /// everything else synchronously. Several resolver getters, such as GetTelemetry,
    /// GetUiThreadRunner, GetAuthenticationInvoker and GetDeviceConnectivityProvider, are called
    /// more than once. Whether those calls return one shared instance depends on the resolver
    /// implementation.
    /// </summary>
    public static async ValueTask<CompositionService<TStorage>> Create<TStorage>(IStorageFactory<TStorage> storageFactory, IInjectorResolver resolver, Installation installation, ClientType clientType)
        where TStorage : StorageResolver
    {
        // This must come first, because its PersistentSessionStorage, RootPersistentStorage and
        // SettingsStore are the backing stores for the state container, the settings and the
        // storage providers below.
        var storage = await storageFactory.Create();

        // Later services take the container's getters, such as GetSessionStateReader and
        // GetClientContainer, as method-group delegates rather than values. Each consumer
        // therefore sees the state as it stands when it invokes the getter.
        var applicationStateContainer = await ApplicationStateContainer.Create(storage.PersistentSessionStorage,
            new SessionTelemetryHandler(resolver.GetTelemetrySessionReader(), resolver.GetTelemetrySessionWriter(), resolver.GetTelemetry(),
                storage.PersistentSessionStorage), storage.RootPersistentStorage);
        
        // A single clock is passed to deep links, logo load tracking, queued executions, token
        // state, connector waiting and the execution service. Swapping it here changes the notion
        // of time for each of them at once.
        var timeProvider = TimeProvider.System;
        
        // Within this method the runner is not given to any other service; it is only exposed
        // through CompositionService.
        var backgroundTaskRunner = new BackgroundTaskRunner();

        // One instance is shared by the app supplier, module supplier, queued-execution scheduler
        // and diagnostic fetcher. It is also exposed as the cancellation state querist, so a
        // cancellation raised through it is seen by each of those.
        var globalCancellationState = new GlobalCancellationState();
        
        // The same logger feeds ExceptionCatcher, is exposed directly, and supplies its Caught
        // method as the callback for PresenterActionFactory.
        var exceptionCaughtLogger = resolver.GetLogger();
        
        // The key collection is passed both to the settings wrapper and to CompositionService, so
        // both work with the same key set.
        var settingsKeyCollection = resolver.GetSettingsKeyCollection();
        // The default settings depend on the resolver's language code at startup, which is passed
        // into CreateDefaultSettings before the wrapper is built.
        var settingsFromStore = new SettingsFromStoreWithDefaults(Download.Path, storage.SettingsStore, settingsKeyCollection, resolver.CreateDefaultSettings(resolver.GetLanguageCode()));
        
        // This is a static interface member, so it takes no instance. It returns a lazily created
        // instance cached in the interface's private static field, which is shared across resolver
        // implementations.
        var translatedStringsResolver = IInjectorResolver.GetTranslatedStringsResolver();
        
        // Built over the same strings resolver, so failure messages follow the current
        // translations.
        var failureMessageFactory = new FailureMessageFactory(translatedStringsResolver);

        var loginStateMemory = new LoginStateMemory();
        
        // Shared by LogOutSource and CompositionService, so the log-out path and the rest of the
        // client observe the same logging-out flag.
        var loggingOutState = new LoggingOutState();
        
        // OidcServer.Create runs inside the lambda, so it runs each time a configuration is
        // requested rather than once here; the sign-in calls back at the host's address.
        var loginService = new LoginService(new OidcConfigurationProvider(() => OidcServer.Create(installation) with { RedirectUri = resolver.GetCallbackUrl() }),
            new OidcLoginHandler(new OidcClientFactory(static options => new global::IdentityModel.OidcClient.OidcClient(options)), resolver.GetAuthenticationInvoker()), installation);
        
        // A single span store is given to both CoreTelemetry and ExecutionTelemetry, so the two
        // telemetry wrappers read and write the same execution spans.
        var executionSpanStorage = new ExecutionSpanStorage();

        var deepLinkService = new DeepLinkService(timeProvider);
        
        // Logo downloads are tracked per organization; a logo is not fetched again within one hour.
        var loadManager = new LoadManager<OrganizationId>(static _ => TimeSpan.FromHours(1), timeProvider);
        // The logos live under a subsector of the root storage. LogoReader and LogoDownloader both
        // receive this instance, so a downloaded logo is read back from the same place.
        var logoStorage = new LogoStorage(storage.RootPersistentStorage.Subsector(Download.LogoStorage));
        
        // Keys storage by the current session. The script local storage, preload,
        // queued-execution, inbox, library item and cleanup services are all built over it.
        var environmentKeyProvider = new EnvironmentKeyProvider(applicationStateContainer.GetSessionStateReader);
        
        // Goes through the resolver so a platform can override it. The interface's default
        // implementation builds a FlowScriptLocalStorageProvider over the root storage.
        var flowScriptLocalStorageProvider = resolver.CreateFlowScriptLocalStorageProvider(storage.RootPersistentStorage, environmentKeyProvider);
        
        var preloadStorageProvider = new PreloadStorageProvider(storage.RootPersistentStorage, environmentKeyProvider);
        
        var preloadProcessStatusManager = new PreloadProcessStatusManager();
        
        // The queued-execution store is shared by the execution storage manager, the device
        // session info module, the runner factory, the scheduler service and the execution
        // service.
        var queuedExecutionStorageManager = new QueuedExecutionStorageManager(new QueuedExecutionStorageProvider(storage.RootPersistentStorage, environmentKeyProvider), timeProvider);
        
        // Wraps device connectivity with the clock and a 500 millisecond span. The result is
        // passed twice to DeviceSessionInfoModuleProvider, for two separate parameters, and is
        // also used by the scheduler and the online status provider.
        var stableInternetStatusProvider = new StableInternetStatusProvider(resolver.GetDeviceConnectivityProvider(), timeProvider, TimeSpan.FromMilliseconds(500));
            
        // One memory cache is shared by the execution tokens and the connector calls, so entries
        // one stores are visible to the other.
        var memoryCache = new MemoryCache(new MemoryCacheOptions());

        // cloudRequests goes to customer environments, reload, library downloads, logos and
        // diagnostics. environmentRequests goes to treasure transfers, token exchange and
        // connector calls.
        var cloudRequests = new CloudRequests();
        var environmentRequests = new EnvironmentRequests();
        
        // Every server call goes through this channel, for the session the state container holds
        // at the time of the call; the addresses come from the session's installation.
        var remoteChannelServices = RemoteChannelServices.Create(resolver.GetHttpFactory().CreateClient(nameof(RemoteChannelServices)), new CurrentSessionStateReader(applicationStateContainer), memoryCache, timeProvider, OidcServer.ClientIdOfDesktop);
        // The authenticated channel is taken out once and shared. The services also expose an
        // UnauthenticatedInvoker, which is used separately by the script HTTP sender.
        var remoteChannel = remoteChannelServices.Channel;
        
        var customerEnvironmentsProvider = new CustomerEnvironmentsProvider(new CustomerEnvironmentService(remoteChannel, cloudRequests));
        // The language is passed as a delegate, so each reload uses the language that is current
        // at the time of the call.
        var reloadService = new ReloadService(remoteChannel, cloudRequests, translatedStringsResolver.GetCurrentLanguageCode);

        // One download service is shared by the execution storage manager and the inbox storage,
        // and is exposed as treasureDownloadService.
        var treasureDownloadProvider = new TreasureDownloadService(remoteChannel, environmentRequests);
        
        // TreasureVaultProvider.Create is awaited inline, so its result is ready before the
        // storage manager is constructed.
        var executionStorageManager = new ExecutionStorageManager(applicationStateContainer.GetSessionStateReader, applicationStateContainer.GetJobContainer, storage.RootPersistentStorage,
            await TreasureVaultProvider.Create(), treasureDownloadProvider, preloadStorageProvider, queuedExecutionStorageManager);
        
        // The inbox storage is given the download service so it can fetch content it holds
        // references to. ExecutionService later receives it for two separate parameters.
        var inboxStorage = new InboxStorage(storage.RootPersistentStorage, environmentKeyProvider, treasureDownloadProvider);
        
        // Used by the session switcher when sessions change, and exposed for direct use.
        var cleanupService = new CleanupService(environmentKeyProvider, storage.RootPersistentStorage);
        
        var libraryItemStorage = new LibraryItemStorage(storage.RootPersistentStorage, environmentKeyProvider);
        // Downloads go through an AsyncResourceManager keyed by LibraryDownloadCompositeKey, and
        // files are stored in the same library item storage that AppSupplier reads.
        var libraryItemDownloadService = new LibraryItemDownloadService(libraryItemStorage, remoteChannel, cloudRequests, new AsyncResourceManager<LibraryDownloadCompositeKey>());
        
        // Reads apps from library storage with a sequential stream reader and a nav-app workflow
        // reader, falls back to the download service, and observes the global cancellation state.
        var appSupplier = new AppSupplier(libraryItemStorage, new SequentialAppStreamReader(new JsonPackingKit()), new NavAppWorkflowStreamReader(), libraryItemDownloadService, globalCancellationState);

        // Reads the client container through its getter delegate at call time.
        var preloadConfigurationService = new PreloadConfigurationService(appSupplier, applicationStateContainer.GetClientContainer);
        
        var toastViewer = resolver.GetToastViewerBroadcaster();
        var dialogBroadcaster = resolver.GetDialogViewerBroadcaster(translatedStringsResolver);

        // The state manager is shared by the interactive authentication service and the token
        // state resolver, so both track the same authentication state.
        var interactiveAuthenticationStateManager = new AuthenticationStateManager();
        var interactiveAuthenticationReader = resolver.GetInteractiveAuthenticationReader(applicationStateContainer);
        // The redirect URL and authentication invoker come from the resolver. Token exchange
        // travels over the shared remote channel with the environment request set.
        var interactiveAuthenticationService = new InteractiveAuthenticationService(resolver.GetInteractiveAuthenticationWriter(applicationStateContainer), interactiveAuthenticationReader,
            new DefaultLoginHintProvider(applicationStateContainer.GetSessionStateReader), new InteractiveAuthenticationHandler(dialogBroadcaster, toastViewer, translatedStringsResolver, resolver.GetAuthenticationInvoker(), resolver.GetCallbackUrl()),
            resolver.GetInteractiveEncryptionService(), interactiveAuthenticationStateManager, new TokenExchangeService(remoteChannel, environmentRequests));

        // Connector calls and script HTTP sends use this resolver to obtain tokens, with the clock
        // available for time-based checks.
        var authenticationTokenStateResolver = new AuthenticationTokenStateResolver(interactiveAuthenticationStateManager, interactiveAuthenticationReader, interactiveAuthenticationService, timeProvider);
        
        var bluetoothScanningService = resolver.CreateBluetoothScanningService( translatedStringsResolver);
        var bluetoothConnectionService = resolver.CreateBluetoothConnectionService(translatedStringsResolver);
        var zebraScannerService = resolver.GetZebraScannerService();

        // Built on the resolver's UI thread runner and exposed as bleIntention.
        var scanUiIntention = new BleIntention(resolver.GetUiThreadRunner());
        
        // The same GPS service is later passed to the camera service, so both use one location
        // source.
        var gpsService = resolver.CreateGpsService(translatedStringsResolver);

        var settingsGridViewModeProvider = new SettingsGridViewModeProvider(settingsFromStore);
        
        // Used by the logo downloader and exposed directly.
        var tokenStateProvider = new TokenStateProvider(applicationStateContainer, loginService, timeProvider);

        // One selection instance is shared by the session switcher and CompositionService.
        var environmentSelection = new EnvironmentSelection();
        // LogOutSource is later built over this switcher, so logging out goes through the same
        // switching path.
        var sessionStateSwitcher = new SessionStateSwitcher(applicationStateContainer, environmentSelection, cleanupService);
        var themeManager = new ThemeManager(settingsFromStore);
        var externalStateService = resolver.CreateExternalStateService(storage.SettingsStore);
        // A single store is exposed as both linkWriter and linkProvider, so links that are written
        // can be read back.
        var linkStore = new LinkStore();

        // What ExecutionService runs with: the engine's options over the scripts' local storage and the
        // device's session facts, the connector calls, telemetry per execution and the module compiler.
        var clientContext = new ClientContext(translatedStringsResolver.GetCurrentLanguageCode, new JsonPackingKit(), clientType);
        // Built from the theme manager and shared by the device session info module and the
        // execution service.
        var themeInfoProvider = resolver.GetThemeInfoProvider(themeManager);
        // Must exist before the engine options, because DeviceSessionInfoModuleProvider takes it.
        // The scheduler it reports on depends on the execution service, which in turn needs those
        // options.
        var queuedExecutionSyncState = new QueuedExecutionSyncState();
        var engineRuntimeOptionsProvider = new EngineRuntimeOptionsProvider(flowScriptLocalStorageProvider, new DeviceSessionInfoModuleProvider(applicationStateContainer.GetClientContainer, clientContext,
            stableInternetStatusProvider, stableInternetStatusProvider, resolver.GetDeviceConnectivityProvider(), themeInfoProvider, queuedExecutionStorageManager, queuedExecutionSyncState, resolver.GetClientVersion()));
        // Connector calls use the shared memory cache, retry options, token state resolver, an
        // uploader for treasures and a waiter that holds calls until the app is in the foreground.
        var connectorTaskExecutor = new ConnectorTaskExecutorService(remoteChannel, environmentRequests, new DefaultMachineStepsConnectorRetryOptions(), executionStorageManager,
            new TreasureUploaderService(remoteChannel, environmentRequests, timeProvider), authenticationTokenStateResolver, new ConnectorErrorHandlerFactory(interactiveAuthenticationService),
            new ForegroundWaiter(resolver.GetAppForegroundStateProvider(), timeProvider), memoryCache);
        // Shared by the execution service and CompositionService, so both check preload expiry
        // against the same store and clock.
        var preloadExpirationChecker = new PreloadExpirationChecker(preloadStorageProvider, timeProvider);
        // Receives inboxStorage for two parameters and preloadStorageProvider both directly and
        // inside PreloadResourceResolver. Built-in modules reach the compiler as the options
        // provider's GetBuiltInModules delegate.
        var executionService = new ExecutionService(clientContext, applicationStateContainer.GetClientContainer, appSupplier, connectorTaskExecutor, new WorkflowSupplier(appSupplier),
            executionStorageManager, reloadService, new ModuleSupplier(libraryItemDownloadService, applicationStateContainer.GetClientContainer, globalCancellationState),
            new FlowScriptHttpSender(remoteChannelServices.UnauthenticatedInvoker, interactiveAuthenticationService, authenticationTokenStateResolver), themeInfoProvider,
            new PreloadResourceResolver(preloadStorageProvider), preloadStorageProvider, preloadProcessStatusManager, preloadExpirationChecker, queuedExecutionStorageManager, timeProvider,
            inboxStorage, inboxStorage, engineRuntimeOptionsProvider, new CoreTelemetry(resolver.GetTelemetry(), executionSpanStorage),
            new ExecutionTelemetry(resolver.GetTelemetry(), executionSpanStorage), new FlowScriptModuleCompiler(engineRuntimeOptionsProvider.GetBuiltInModules));
        // Runners are created from the execution service and the storage managers. The scheduler
        // also reacts to stable connectivity and the global cancellation state.
        var queuedExecutionScheduler = new QueuedExecutionScheduler(new QueuedExecutionRunnerFactory(executionService, executionStorageManager, queuedExecutionStorageManager),
            stableInternetStatusProvider, globalCancellationState);
        // Closes the dependency cycle. Without this call the sync state that
        // DeviceSessionInfoModuleProvider holds would have no scheduler to consult.
        queuedExecutionSyncState.Connect(queuedExecutionScheduler);

        // Named arguments: many parameters share a type, and a name keeps two of the same interface
        // from being swapped.
        return new CompositionService<TStorage>(
            storageResolver: storage,
            applicationStateReader: applicationStateContainer,
            sessionStateSwitcher: sessionStateSwitcher,
            customerEnvironmentsProvider: customerEnvironmentsProvider,
            logOutInvoker: resolver.CreateLogOutInvoker(new LogOutSource(loggingOutState, sessionStateSwitcher)),
            translatedStringsResolver: translatedStringsResolver,
            exceptionCatcher: new ExceptionCatcher(exceptionCaughtLogger),
            loginStateMemory: loginStateMemory,
            loginService: loginService,
            installationSelection: resolver.CreateInstallationSelection(storage.SettingsStore, installation),
            dialogBroadcaster: dialogBroadcaster,
            loggingOutState: loggingOutState,
            reloadService: reloadService,
            settingsStore: storage.SettingsStore,
            logoReader: new LogoReader(logoStorage, loadManager),
            loadManager: loadManager,
            logoDownloader: new LogoDownloader(new LogoDownloadService(remoteChannel, cloudRequests), logoStorage, tokenStateProvider),
            soundService: resolver.GetSoundService(),
            settings: settingsFromStore,
            uiThreadRunner: resolver.GetUiThreadRunner(),
            gpsService: gpsService,
            toastViewer: toastViewer,
            fileResizer: resolver.GetFileResizer(),
            linkHandlingService: resolver.GetLinkHandlingService(translatedStringsResolver),
            externalHandlingService: resolver.CreateExternalHandlingService(translatedStringsResolver, externalStateService),
            fileReader: resolver.GetFileReader(),
            cameraScannerService: resolver.CreateCameraScannerService(translatedStringsResolver, storage.SettingsStore),
            cameraService: resolver.CreateCameraService(gpsService, settingsFromStore, translatedStringsResolver),
            fileProviderService: resolver.GetFileProviderService(),
            filePicker: resolver.GetFilePicker(translatedStringsResolver),
            filePreviewHandler: resolver.CreateFilePreviewHandler(translatedStringsResolver),
            exceptionCaughtLogger: exceptionCaughtLogger,
            gridViewModeProvider: settingsGridViewModeProvider,
            breakpointService: new BreakpointService(applicationStateContainer),
            scannerIntention: new ScannerIntention(),
            bluetoothScanningService: bluetoothScanningService,
            bluetoothConnectionService: bluetoothConnectionService,
            externalScannerService: zebraScannerService,
            bleIntention: scanUiIntention,
            deepLinkService: deepLinkService,
            onlineStatusProvider: new OnlineStatusProvider(stableInternetStatusProvider),
            autoFocusControlHandler: resolver.CreateAutoFocusControlHandler(settingsFromStore),
            requestReloadState: new RequestReloadState(),
            controlPresenterModes: resolver.GetControlPresenterModes(),
            annotationSupports: resolver.GetAnnotationSupports(),
            bannerSupports: resolver.GetBannerSupport(),
            executionRunState: resolver.GetExecutionRunState(),
            executionStarterState: resolver.GetExecutionStarterState(),
            cleanupService: cleanupService,
            triggerContainer: new TriggerContainer<UserStepRestingStateId>(),
            pinnedStepMemories: new Dictionary<Guid, IPinnedStepMemory>(),
            startedExecutionState: resolver.GetStartedExecutionState(),
            tokenStateProvider: tokenStateProvider,
            externalScanner: resolver.GetExternalScanner(),
            wedgeScannerListener: resolver.CreateWedgeScannerListener(storage.SettingsStore, settingsFromStore),
            supportsDiagnosticPanel: resolver.GetSupportsDiagnosticPanel(),
            diagnosticConnectionHandler: resolver.GetDiagnosticConnectionHandler(),
            portalNavigationHandler: resolver.GetPortalNavigationHandler(),
            environmentSelection: environmentSelection,
            themeManager: themeManager,
            bluetoothPermissionHandler: resolver.GetBluetoothPermissionHandler(),
            cancellationStateQuerist: globalCancellationState,
            memoryCache: memoryCache,
            externalStateService: externalStateService,
            environmentKeyProvider: environmentKeyProvider,
            preloadStorageProvider: preloadStorageProvider,
            treasureDownloadService: treasureDownloadProvider,
            preloadProcessStatusManager: preloadProcessStatusManager,
            queuedExecutionStorageManager: queuedExecutionStorageManager,
            executionService: executionService,
            engineRuntimeOptionsProvider: engineRuntimeOptionsProvider,
            queuedExecutionScheduler: queuedExecutionScheduler,
            appSupplier: appSupplier,
            preloadConfigurationService: preloadConfigurationService,
            libraryItemDownloadService: libraryItemDownloadService,
            queuedExecutionService: new QueuedExecutionService(queuedExecutionScheduler, queuedExecutionStorageManager),
            applicationLinkService: new ApplicationLinkService(),
            settingsKeyCollection: settingsKeyCollection,
            preloadExpirationChecker: preloadExpirationChecker,
            preloadApplicationChangedPublisher: new PreloadApplicationEventHandler(),
            timeProvider: timeProvider,
            backgroundTaskRunner: backgroundTaskRunner,
            diagnosticSessionDataFetcher: new DiagnosticSessionDataFetcher(remoteChannel, cloudRequests, globalCancellationState),
            linkWriter: linkStore,
            linkProvider: linkStore,
            inboxStorage: inboxStorage,
            flowScriptLocalStorageProvider: flowScriptLocalStorageProvider,
            languageService: new LanguageService(translatedStringsResolver, storage.SettingsStore),
            diagnosticEnabledChecker: new DiagnosticEnabledChecker(settingsFromStore),
            presenterActionFactory: new PresenterActionFactory(exceptionCaughtLogger.Caught),
            failureMessageFactory: failureMessageFactory,
            navAppComponentMeasurer: resolver.GetNavAppComponentMeasurer());
    }
   
}

/// <summary>
/// The platform supplies devices, UI, HTTP, telemetry and authentication pieces through this
/// interface. UsePrivateAppLoginSession and CreateFlowScriptLocalStorageProvider have default
/// bodies that an implementation may override.
/// </summary>
public interface IInjectorResolver
{
    /// <summary>
    /// A private static field in an interface belongs to the interface itself, so the cached
    /// strings resolver is one instance for the process, whichever implementation is in use.
    /// </summary>
    private static ITranslatedStringsResolver _resolver;
    /// <summary>
    /// Returns false unless an implementation overrides it.
    /// </summary>
    bool UsePrivateAppLoginSession() => false;
    /// <summary>
    /// Called with a LogOutSource that wraps the logging-out state and the session switcher.
    /// </summary>
    ILogOutInvoker CreateLogOutInvoker(IAppSource appSource);

    IExceptionCaughtLogger GetLogger();
    string GetLanguageCode();
    /// <summary>
    /// Called with the result of GetLanguageCode, so the defaults follow the device language at
    /// startup.
    /// </summary>
    ISettings CreateDefaultSettings(string lang);
    ISettingsKeyCollection GetSettingsKeyCollection();
    /// <summary>
    /// The composition asks this factory for a client named after RemoteChannelServices, so a
    /// platform can configure that named client.
    /// </summary>
    IHttpClientFactory GetHttpFactory();
    IPlatformNetworkExceptionClassifier GetNetworkExceptionClassifier();
    /// <summary>
    /// Used both as the OIDC redirect URI and by the interactive authentication handler.
    /// </summary>
    string GetCallbackUrl();
    IAuthenticationInvoker GetAuthenticationInvoker();
    IAuthenticationCallbackHandler GetAuthenticationCallbackHandler();
    IDeepLinkUrlDecoder GetDeepLinkDecoder();
    
    string GetFilesRootPath();

    IReAuthenticator CreateReAuthenticator(IOidcLoginHandler oidcLoginHandler, ITranslatedStringsResolver translatedStringsResolver);
    IBluetoothConnectionService CreateBluetoothConnectionService(ITranslatedStringsResolver translatedStringsResolver);
    IBluetoothScanningService CreateBluetoothScanningService(ITranslatedStringsResolver translatedStringsResolver);
    IExternalScannerService GetZebraScannerService();

    IDialogViewer GetDialogViewerBroadcaster(ITranslatedStringsResolver translatedStringsResolver);
    IToastViewer GetToastViewerBroadcaster();
    IGpsService CreateGpsService(ITranslatedStringsResolver translatedStringsResolver);
    ICameraScannerService CreateCameraScannerService(ITranslatedStringsResolver translatedStringsResolver, ISettingsStore settingsStore);
    IFileResizer GetFileResizer();
    /// <summary>
    /// The return type is nullable; the result is passed on to CompositionService as is.
    /// </summary>
    IFilePreviewHandler? CreateFilePreviewHandler(ITranslatedStringsResolver translatedStringsResolver);
    ILinkHandlingService GetLinkHandlingService(ITranslatedStringsResolver translatedStringsResolver);
    ISoundService GetSoundService();
    IInstallationSelection CreateInstallationSelection(ISettingsStore settingsStore, Installation defaultInstallation);

    /// <summary>
    /// The value is wrapped in IMaybe so a platform without diagnostic support can return an empty
    /// value instead of a handler.
    /// </summary>
    IMaybe<IDiagnosticConnectionHandler> GetDiagnosticConnectionHandler();
    IUIThreadRunner GetUiThreadRunner();
    INavAppComponentMeasurer GetNavAppComponentMeasurer();

    /// <summary>
    /// Takes the concrete settings-with-defaults type rather than ISettings.
    /// </summary>
    IAutoFocusControlHandler CreateAutoFocusControlHandler(SettingsFromStoreWithDefaults settings);
    IExternalStateService CreateExternalStateService(ISettingsStore settingsStore);
    IExternalHandlingService CreateExternalHandlingService(ITranslatedStringsResolver translatedStringsResolver, IExternalStateService externalStateService);

    IFileReader GetFileReader();

    ICameraService CreateCameraService(IGpsService gpsService, ISettings settings, ITranslatedStringsResolver translatedStringsResolver);

    IFileProviderService GetFileProviderService();
    
    IFilePicker GetFilePicker(ITranslatedStringsResolver translatedStringsResolver);

    ControlPresenterModes GetControlPresenterModes();

    AnnotationSupports GetAnnotationSupports();

    BannerSupports GetBannerSupport();

    StartedExecutionState GetStartedExecutionState();

    IExternalScanner GetExternalScanner();

    IWedgeScannerListener CreateWedgeScannerListener(ISettingsStore settingsStore, ISettings settings);

    bool GetSupportsDiagnosticPanel();
    IExecutionRunState GetExecutionRunState();
    IExecutionStarterState GetExecutionStarterState();

    IMaybe<IPortalNavigationHandler> GetPortalNavigationHandler();

    /// <summary>
    /// themeManager defaults to null; the composition passes its ThemeManager.
    /// </summary>
    IThemeInfoProvider GetThemeInfoProvider(IThemeManager? themeManager = null);

    IBluetoothPermissionHandler GetBluetoothPermissionHandler();

    ICryptographyProvider GetCryptoProvider();

    IEdgeSignatureVerifier GetEdgeSignatureVerifier();

    IInteractiveEncryptionService GetInteractiveEncryptionService();

    /// <summary>
    /// Receives the application state container so the reader can work on session state.
    /// </summary>
    IInteractiveAuthenticationReader GetInteractiveAuthenticationReader(ApplicationStateContainer container);

    IInteractiveAuthenticationWriter GetInteractiveAuthenticationWriter(ApplicationStateContainer container);

    IDeviceConnectivityProvider GetDeviceConnectivityProvider();

    IAppForegroundStateProvider GetAppForegroundStateProvider();

    string GetClientVersion();
    IFlowTelemetry GetTelemetry();
    IFlowTelemetrySessionWriter GetTelemetrySessionWriter();
    IFlowTelemetrySessionReader GetTelemetrySessionReader();
    ITelemetryOrganizationProvider GetTelemetryOrganizationProvider();

    /// <summary>
    /// The default implementation builds the standard provider over the given storage and
    /// environment key provider.
    /// </summary>
    IFlowScriptLocalStorageProvider CreateFlowScriptLocalStorageProvider(IPersistentStorage flowScriptStorage, IEnvironmentKeyProvider environmentKeyProvider)
    {
        return new FlowScriptLocalStorageProvider(flowScriptStorage, environmentKeyProvider);
    }
    /// <summary>
    /// ??= creates the resolver on the first call only; later calls return the cached instance.
    /// </summary>
    static ITranslatedStringsResolver GetTranslatedStringsResolver() => _resolver ??= new TranslatedStringsResolver(new Translations(), TranslatedStringsResolver.GetImplementations());
}

/// <summary>
/// Groups the three stores produced by a storage factory, and is the constraint type for the
/// composition's generic parameter.
/// </summary>
public record StorageResolver(IPersistentStorage RootPersistentStorage, ISessionStateStorage PersistentSessionStorage, ISettingsStore SettingsStore);


public class DiagnosticContainer
{
    /// <summary>
    /// Starts as None, so code that reads it before a handler is assigned sees an empty value
    /// rather than null.
    /// </summary>
    public IMaybe<IDiagnosticConnectionHandler> ConnectionHandler { get; set; } = new None<IDiagnosticConnectionHandler>();
}

public class DefaultInteractiveAuthenticationContainerFactory
    : IInteractiveAuthenticationContainerFactory
{
    /// <summary>
    /// Passes the container's session writer and reader getters as delegates, so the created
    /// container works on whatever session is current when it calls them.
    /// </summary>
    public IInteractiveAuthenticationContainer Create(ApplicationStateContainer applicationStateContainer) =>
        new DefaultInteractiveAuthenticationContainer(applicationStateContainer.GetSessionStateWriter, applicationStateContainer.GetSessionStateReader);
}

/// <summary>
/// The session that the application state holds at the time it is read.
/// </summary>
internal sealed class CurrentSessionStateReader(IApplicationStateReader applicationStateReader) : ISessionStateReader
{
    /// <summary>
    /// Bind yields an empty result when the application has no session reader, and otherwise
    /// returns that reader's state, which may itself be empty.
    /// </summary>
    public IMaybe<SessionState> GetState() => applicationStateReader.GetSessionStateReader().Bind(reader => reader.GetState());
}

public class PersistentStorageFactory(string path, ISessionStateStorage? sessionStorage, ISettingsStore settingsStore)
    : IStorageFactory<StorageResolver>
{
    /// <summary>
    /// Completes synchronously; the ValueTask only satisfies the asynchronous factory contract. The
    /// persistent storage is created at the given path.
    /// </summary>
    public ValueTask<StorageResolver> Create() => ValueTask.FromResult(new StorageResolver(IOFilePersistentStorage.Create(path), sessionStorage, settingsStore));
}

public class PortalContainer
{
    /// <summary>
    /// Starts as None until a navigation handler is assigned.
    /// </summary>
    public IMaybe<IPortalNavigationHandler> NavigationHandler { get; set; } = new None<IPortalNavigationHandler>();
}
