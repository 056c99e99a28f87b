using System.Net.Http;
using System.Threading.Tasks;
using Client.Core;
using Client.Core.Authentication;
using Client.Core.Execution;
using Client.Core.Execution.Nodes;
using Client.Core.Login;
using Client.Core.Modules;
using Client.Core.Network;
using Client.Core.Network.Channels;
using Client.Core.Network.Edge;
using Client.Core.Network.Endpoints;
using Client.Core.Network.Resilience;
using Client.Core.Session;
using Client.Core.State;
using Client.Core.Storage;
using Client.Core.Telemetry;
using Client.Glossary;
using Client.Shared.FlexboxEngine;
using Client.Shared.FlexboxEngine.Measuring;
using Client.Shared.FlexboxEngine.Rendering;
using Client.Shared.FlowScript;
using Client.Shared.Windowing;
using Engine.Scripting2.Preamble.Processing;
using Engine.Scripting2.Preamble.Processing.Expression;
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
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Gallery;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Logic;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Formula;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Options;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Row;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Location;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.MapView;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Navigation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Scanner;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextField;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextList;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Announcement;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.LocalPushNotification;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Sweetalert;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.Timer;
using ElbeRix.Flow.Client.Presenter.Json;
using ElbeRix.Flow.Client.Presenter.Json.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Json.Execution.Controls.TextField;
using ElbeRix.Flow.Client.Presenter.Json.Execution.Option;
using ElbeRix.Flow.Client.Presenter.Json.Login;
using ElbeRix.Flow.Client.Presenter.Json.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Pager;
using ElbeRix.Flow.Client.Presenter.Scanner;
using ElbeRix.Flow.Client.Presenter.Scanner.Pdf417Parsing.ChArU;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Settings.Fields;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Announcement;
using ElbeRix.Flow.Client.Presenter.Shared.Audio;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Flow.Client.Presenter.Shared.Data;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.Json;
using ElbeRix.Flow.Client.Presenter.Shared.LocalPushNotification;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Shared.ProcessStatus;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Flow.Client.Presenter.Shared.Sweetalert;
using ElbeRix.Flow.Client.Presenter.Shared.Timer;
using ElbeRix.Flow.Client.Presenter.Shared.Timer.Countdown;
using ElbeRix.Flow.Client.Presenter.Shared.Timer.Stopwatch;
using ElbeRix.Flow.Client.Presenter.Shared.Timer.SynchronizationUtil;
using ElbeRix.Flow.Client.Presenter.Shared.TimeShift;
using ElbeRix.Flow.Client.Presenter.Shared.Troubleshooting;
using ElbeRix.Flow.Client.Presenter.Shared.Util;
using ElbeRix.Flow.Client.Presenter.Terminology;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Script;
using ElbeRix.Flow.Strings;
using ElbeRix.Framework;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Telemetry;

namespace Client.Shared.Composition;

/// <summary>
/// Builds every shared client service in dependency order and hands them to the service container.
/// Most objects are created once and shared, so the retry engine, memory cache, clock and
/// background runner are the same instances throughout.
/// </summary>
public static class CompositionServiceFactory
{
    /// <summary>
    /// The storage factory, resolver and installation must be non-null. Each await below runs in
    /// order, so a storage or network failure at any step ends creation with that exception and no
    /// container is returned.
    /// </summary>
    public static async ValueTask<CompositionService<TStorage>> Create<TStorage>(IStorageFactory<TStorage> storageFactory, IInjectorResolver resolver, Installation installation, ClientType clientType)
        where TStorage : StorageResolver
    {
        var storage = await storageFactory.Create();

        var applicationStateContainer = await ApplicationStateContainer.Create(storage.PersistentSessionStorage);
        
        // Every time-dependent service takes this one provider, so tests can swap the clock in a
        // single place.
        var timeProvider = TimeProvider.System;
        
        var backgroundTaskRunner = new BackgroundTaskRunner();

        var globalCancellationState = new GlobalCancellationState();
        
        var exceptionCaughtLogger = resolver.GetLogger();
        
        var settingsKeyCollection = resolver.GetSettingsKeyCollection();
        // Stored settings are read over defaults built for the platform's language code. A key
        // missing from the store falls back to the default.
        var settingsFromStore = new SettingsFromStoreWithDefaults(Download.Path, storage.SettingsStore, settingsKeyCollection, resolver.CreateDefaultSettings(resolver.GetLanguageCode()));
        
        var translatedStringsResolver = IInjectorResolver.GetTranslatedStringsResolver();
        
        var failureMessageFactory = new FailureMessageFactory(translatedStringsResolver);

        var loginStateMemory = new LoginStateMemory();
        
        var loggingOutState = new LoggingOutState();
        
        // The client factory takes the construction delegate so that tests or other hosts can
        // supply their own OIDC client.
        var oidcClientFactory = new OidcClientFactory(OptionsTransformer.CallClientName, static options => new global::IdentityModel.OidcClient.OidcClient(options));
        
        var oidcLoginHandler = new OidcLoginHandler(oidcClientFactory);
        
        // OidcServer.Create runs inside the lambda, so it runs each time a configuration is
        // requested rather than once here.
        var oidcConfigurationProvider = new OidcConfigurationProvider(oidcClientFactory, () => OidcServer.Create(installation));
        
        var httpClientFactory = resolver.GetHttpFactory();
        
        IClientContext clientContext = new ClientContext(installation.Url, installation.WebUrl, clientType, resolver.GetClientVersion(), resolver.GetTelemetry());
        var executionSpanStorage = new ExecutionSpanStorage(timeProvider);

        var deepLinkService = new DeepLinkService(timeProvider);
        
        // Environment logos are stored per installation. The shared logo store keeps entries for
        // 30 days, timed by the same clock as everything else here, which makes that expiry
        // testable through the time provider.
        var environmentContentStorageProvider = new LogoStorage(installation, storage.RootPersistentStorage, new GlobalLogoStorage(storage.RootPersistentStorage.Subsector(Download.LogoStorage), TimeSpan.FromDays(30), timeProvider));
       
        // Per-organization session storage is loaded on demand and kept for one hour per key.
        // After that it is loaded again through the storage factory.
        var environmentStateManager = new LoadManager<OrganizationId>(keyOptions => storageFactory.Create(keyOptions).Then(static storage => storage.PersistentSessionStorage), static _ => TimeSpan.FromHours(1), timeProvider);
        
        var environmentKeyProvider = new EnvironmentKeyProvider(environmentStateManager);
        
        var flowScriptLocalStorageProvider = resolver.CreateFlowScriptLocalStorageProvider(storage.RootPersistentStorage, environmentKeyProvider);
        
        var preloadStorageProvider = new PreloadStorageProvider(storage.RootPersistentStorage, environmentKeyProvider);
        
        var preloadProcessStatusManager = new PreloadProcessStatusManager();
        
        var queuedExecutionStorageManager = new QueuedExecutionStorageManager(storage.RootPersistentStorage, timeProvider);
        
        var sessionResolver = new SessionResolver(storageFactory, installation.Organization);
        
        // Connectivity must stay unchanged for 500 ms before it counts as stable internet. This
        // keeps a short flicker from starting retries or downloads.
        var stableInternetStatusProvider = new StableInternetStatusProvider(TimeSpan.FromMilliseconds(500), timeProvider);
        var foregroundWaiter = new ForegroundWaiter(resolver.GetAppForegroundStateProvider());
        // Retry order is network change first, then Retry-After with backoff, then client-outdated
        // handling. The backoff policy gets 30 seconds and 15 seconds. The foreground waiter is
        // shared with the network link, so retries wait while the app is in the background.
        var retryEngine = new RetryEngine(new NetworkChangedRequestLink(resolver.GetNetworkExceptionClassifier(), foregroundWaiter, stableInternetStatusProvider, translatedStringsResolver, timeProvider),
            new RetryAfterConfiguration(default, default, [], timeProvider, BackoffPolicy.CreateExponential(TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(15)), foregroundWaiter),
            new ClientOutdatedRequestLink(failureMessageFactory));
            
        // One memory cache is shared by the cloud requests, environment requests and remote
        // channel, so entries one client stores are visible to the others.
        var memoryCache = new MemoryCache(new MemoryCacheOptions());


        // The active session storage is refreshed from the storage of its own organization before
        // any request client is built, so requests made during startup see that organization's
        // latest session data. This step runs only when a session storage exists; with no session,
        // startup goes on with the storage as created.
        if (storage.PersistentSessionStorage != null)
            await storageFactory.Create(new OrganizationId(storage.PersistentSessionStorage.OrganizationId)).Then(sessionStorage => { storage.PersistentSessionStorage.TryUpdateFrom(sessionStorage.PersistentSessionStorage); });
        
        // The device name is taken from the first node's organization. First() throws when a
        // device has no nodes.
        var cloudRequests = new CloudRequests(httpClientFactory, static device => device.Node.First().Organization.Name, new Version(0, 0, 0, 1), retryEngine,
            clientContext, oidcLoginHandler, oidcConfigurationProvider, translatedStringsResolver, installation.Environment, memoryCache);
        var environmentRequests = new EnvironmentRequests(
            (installation.Organization, installation.Environment),
            httpClientFactory,
            static device => device.Node.First().Organization.Name,
            new Version(0, 0, 0, 1),
            retryEngine,
            clientContext,
            new OidcClientFactory(OptionsTransformer.CallClientName + "_Device", static options =>
            {
                // The device client accepts up to 30 seconds of difference between the device
                // clock and the token issuer's clock. The default client built above has no such
                // setting.
                options.MaxClockSkew = TimeSpan.FromSeconds(30);
                return new global::IdentityModel.OidcClient.OidcClient(options);
            }),
            translatedStringsResolver,
            retryEngine, sessionResolver,
            stableInternetStatusProvider,
            memoryCache,
            resolver.CreateDefaultSettings(resolver.GetLanguageCode()),
            async (id, session, organizationSettings, settingsProvider) =>
            {
                // Organization settings are applied and the session is saved before the inbox is
                // touched. The inbox filters and sorting below are read back from the updated
                // group, so swapping these steps would store settings from before the update.
                await session.OrganizationGroup.Update(id, organizationSettings, settingsProvider).Then(_ => session.Save(id));

                var gallerySettings = await session.OrganizationGroup.GetForUpdate(id).Then(o => o.Get(settingsProvider));
                var inboxStorage = await storageFactory.Create(id).Then(storage => new InboxStorage(id.Environment, storage.PersistentSessionStorage));

                // The inbox must exist before Update is called, because Update writes filters and
                // sorting into it.
                await inboxStorage.EnsureExists();
                await inboxStorage.Update(gallerySettings.Filters, gallerySettings.Sorting);
            });
        
        var remoteChannelService = new RemoteChannelServices(resolver.GetTelemetry(), environmentRequests, cloudRequests, backgroundTaskRunner);
        // The remote channel is built only after the cloud and environment request clients, since
        // it routes calls through both of them.
        var remoteChannel = await new RemoteChannelLink(memoryCache, environmentRequests, cloudRequests, sessionResolver, remoteChannelService).Create();
        
        var portalNavigationHandler = resolver.GetPortalNavigationHandler();

        var sessionTelemetryHandler = new SessionTelemetryHandler(resolver.GetTelemetrySessionReader(), resolver.GetTelemetrySessionWriter(), resolver.GetTelemetry());
        
        // This service builds its own EnvironmentRequests for each session's environment instead
        // of reusing the one above. The settings-update callback matches the one passed to the
        // shared instance, so both paths leave session and inbox storage in the same state.
        var additionalEnvironmentInformationService = await new AdditionalEnvironmentInformationLink(installation, session => new EnvironmentRequests((installation.Organization, session.Environment), httpClientFactory, device => device.Node.First().Organization.Name, Version.Parse("1.0.0.0"), retryEngine, clientContext, new OidcClientFactory(OptionsTransformer.CallClientName + "_Device", static options =>
        {
            // The 30-second clock skew matches the device client configured for the shared
            // environment requests.
            options.MaxClockSkew = TimeSpan.FromSeconds(30);
            return new global::IdentityModel.OidcClient.OidcClient(options);
        }), translatedStringsResolver, retryEngine, sessionResolver, stableInternetStatusProvider, memoryCache, resolver.CreateDefaultSettings(resolver.GetLanguageCode()), async (id, session, organizationSettings, settingsProvider) =>
        {
            // This is the same order as the shared callback: save organization settings first,
            // then read them back for the inbox.
            await session.OrganizationGroup.Update(id, organizationSettings, settingsProvider).Then(_ => session.Save(id));

            var gallerySettings = await session.OrganizationGroup.GetForUpdate(id).Then(o => o.Get(settingsProvider));
            var inboxStorage = await storageFactory.Create(id).Then(storage => new InboxStorage(id.Environment, storage.PersistentSessionStorage));

            await inboxStorage.EnsureExists();
            await inboxStorage.Update(gallerySettings.Filters, gallerySettings.Sorting);
        }), translatedStringsResolver.GetLanguage(() => ElbeRix.Framework.Util.MaybeExtensions.Otherwise(ElbeRix.Framework.Util.MaybeExtensions.Select(applicationStateContainer.ReadSessionState(), static session => session.TokenState.GetIdOfUser().ToString()), string.Empty), remoteChannel.GlobalRemoteChannel, backgroundTaskRunner), backgroundTaskRunner).Create();
        
        var treasureVaultProviderFactory = new TreasureVaultProviderFactory(sessionResolver, new ElbeRix.Flow.Client.Presenter.Network.TreasureVaultRequests(environmentRequests, new Version(1, 0)));
        // Each call to storageFactory.Create() here awaits a new storage resolver instead of
        // reusing the one in storage.
        var treasureDownloadProvider = new TreasureDownloadService((await storageFactory.Create()).RootPersistentStorage, environmentKeyProvider);
        
        var executionStorageManager = new ExecutionStorageManager(storage.RootPersistentStorage, environmentKeyProvider, translatedStringsResolver);
        
        var inboxStorage = new InboxStorage(environmentKeyProvider, storage.RootPersistentStorage);
        
        var cleanupService = new CleanupService(environmentKeyProvider, storage.RootPersistentStorage);
        
        // The outdated-request callback gets null as its second argument. Downloads share the
        // retry guard and foreground and connectivity providers with the request clients.
        var libraryItemDownloadService = new LibraryItemDownloadService(cloudRequests, treasureVaultProviderFactory, treasureDownloadProvider, new OutdatedRequestCallback(failureMessageFactory, null), (await storageFactory.Create()).RootPersistentStorage,
            new SelectFileHandler(timeProvider), sessionResolver, stableInternetStatusProvider, resolver.GetAppForegroundStateProvider(), resolver.GetDeviceConnectivityProvider(), installation, new RetryGuard(timeProvider), translatedStringsResolver, timeProvider);
            
        var moduleSupplier = new ModuleSupplier(cloudRequests, environmentKeyProvider, (await storageFactory.Create()).RootPersistentStorage, new OutdatedRequestCallback(failureMessageFactory, null), stableInternetStatusProvider, resolver.CreateDefaultSettings(resolver.GetLanguageCode()), installation.Transparency, translatedStringsResolver);
        var appSupplier = new AppSupplier(moduleSupplier);

        var preloadConfigurationService = new PreloadConfigurationService(storage.SettingsStore);
        
        var toastViewer = resolver.GetToastViewerBroadcaster();

        // The factory passes its own Create method along so interactive authentication can build a
        // fresh composition later, for example after a sign-in changes the active installation.
        var interactiveAuthenticationService = new InteractiveAuthenticationService(environmentRequests, resolver.GetInteractiveAuthenticationReader(applicationStateContainer), resolver.GetInteractiveAuthenticationWriter(applicationStateContainer), new DefaultInteractiveAuthenticationContainerFactory(), Create<TStorage>);

        var authenticationTokenStateResolver = new AuthenticationTokenStateResolver(sessionResolver, stableInternetStatusProvider, environmentRequests);
        
        var bluetoothScanningService = resolver.CreateBluetoothScanningService( translatedStringsResolver);
        var bluetoothConnectionService = resolver.CreateBluetoothConnectionService(translatedStringsResolver);
        var zebraScannerService = resolver.GetZebraScannerService();

        var scanUiIntention = new BleIntention(resolver.GetUiThreadRunner());
        
        var gpsService = resolver.CreateGpsService(translatedStringsResolver);

        var settingsGridViewModeProvider = new SettingsGridViewModeProvider(settingsFromStore);
        
        var tokenStateProvider = new TokenStateProvider(sessionResolver, backgroundTaskRunner, translatedStringsResolver, applicationStateContainer);

        // Argument order must match the CompositionService constructor exactly, because many
        // parameters share a type. Swapping two of the same interface compiles without error but
        // wires the wrong service.
        return new CompositionService<TStorage>(appSupplier, resolver.GetDialogViewerBroadcaster(translatedStringsResolver), resolver.GetToastViewerBroadcaster(), resolver.CreateInstallationSelection(storage.SettingsStore, installation), exceptionCaughtLogger, translatedStringsResolver, new SessionBroadcaster(timeProvider), new LanguageBroadcaster(), new PortalPortAccess(), loginStateMemory, resolver.GetControlPresenterModes(), resolver.GetAnnotationSupports(), failureMessageFactory,
            resolver.GetBannerSupport(), applicationStateContainer, resolver.GetControlPresenterModes(), resolver.GetStartedExecutionState(), resolver.GetExternalScanner(), resolver.CreateWedgeScannerListener(storage.SettingsStore, settingsFromStore), [new ChArUPdf417()], backgroundTaskRunner, remoteChannel, executionSpanStorage, loggingOutState, resolver.GetFilesRootPath(),
            oidcLoginHandler, oidcConfigurationProvider, httpClientFactory, timeProvider, environmentRequests, deepLinkService, resolver.GetDeepLinkDecoder(), resolver.GetNetworkExceptionClassifier(), retryEngine, installation, environmentStateManager, resolver.GetCallbackUrl(), remoteChannelService, resolver.GetSupportsDiagnosticPanel(), resolver.GetDiagnosticConnectionHandler(), resolver.GetExecutionRunState(), resolver.GetUiThreadRunner(), portalNavigationHandler, resolver.GetAuthenticationInvoker(), resolver.GetAuthenticationCallbackHandler(),
            new LastAttemptedPortalPortAccess(), new PortalPortSettingsAccess(settingsFromStore), resolver.GetAppForegroundStateProvider(), [new EnvironmentFilterSettingsProvider("Environments", "MyDevices", "Filters", trueValue: true)], resolver.CreateReAuthenticator(oidcLoginHandler, translatedStringsResolver), loginStateMemory, resolver.GetNavAppComponentMeasurer(), resolver.CreateAutoFocusControlHandler(settingsFromStore), resolver.CreateExternalStateService(storage.SettingsStore), resolver.CreateExternalHandlingService(translatedStringsResolver, resolver.CreateExternalStateService(storage.SettingsStore)), resolver.GetFileReader(),
            resolver.CreateCameraService(gpsService, settingsFromStore, translatedStringsResolver), [new TextItemHandlerBroadcaster()], resolver.GetFileProviderService(), resolver.GetFilePicker(translatedStringsResolver), resolver.GetFileResizer(), resolver.CreateFilePreviewHandler(translatedStringsResolver), resolver.GetLinkHandlingService(translatedStringsResolver), resolver.GetSoundService(), sessionTelemetryHandler, additionalEnvironmentInformationService, treasureDownloadProvider,
            executionStorageManager, inboxStorage, cleanupService, libraryItemDownloadService, appSupplier, preloadConfigurationService, toastViewer, clientType, interactiveAuthenticationService, authenticationTokenStateResolver,  [new Client.Shared.FileProvider.MimeTypeProvider()], [new HeicPdfToImageConverter(), new DefaultPdfToImageConverter()], [new InclusiveExclusivePagerRangeFactory()],
            bluetoothScanningService, bluetoothConnectionService, zebraScannerService, scanUiIntention, gpsService, settingsGridViewModeProvider, new ContainerProvider(storageFactory), [new OptionsMain(), new AnnotationMain(), new TextFieldMain(), new ActionsOptionMain()], flowScriptLocalStorageProvider, preloadStorageProvider, preloadProcessStatusManager, queuedExecutionStorageManager, globalCancellationState, resolver.GetInteractiveEncryptionService(), [new Client.Shared.FlexboxEngine.Base64ImageCreator()], resolver.GetCryptoProvider(), resolver.GetEdgeSignatureVerifier(),
            tokenStateProvider, new EnvironmentSelectionViewModelMain(), [new LoggedInSessionProvider()], resolver.GetDialogViewerBroadcaster(translatedStringsResolver), toastViewer, new ConfirmDialogEvaluationLink(), [new CertificatePinningPlatformSetup()], new PaginationViewDataProviderFactory(), resolver.GetTelemetry(), resolver.GetTelemetrySessionReader(), resolver.GetThemeInfoProvider(),
            resolver.GetBluetoothPermissionHandler(), new UsbScannerSupport(), NavSideMain.DefaultVisibility, installation.Transport, resolver.UsePrivateAppLoginSession(),
            resolver.CreateFilePreviewHandler(translatedStringsResolver),
            [new DocumentsPreviewSupport(),  new PdfPreviewSupport(resolver.GetFileResizer())]);
    }
   
}

/// <summary>
/// Hooks each platform implements to supply its own services. Members with a body are defaults a
/// platform may keep.
/// </summary>
public interface IInjectorResolver
{
    /// <summary>
    /// Caches the translated strings resolver for the life of the process. It is shared by every
    /// implementer because it is static on the interface.
    /// </summary>
    private static ITranslatedStringsResolver _resolver;
    /// <summary>
    /// By default sign-in does not use a private browser session. A platform overrides this to opt
    /// in.
    /// </summary>
    bool UsePrivateAppLoginSession() => false;
    ILogOutInvoker CreateLogOutInvoker(IAppSource appSource);

    IExceptionCaughtLogger GetLogger();
    string GetLanguageCode();
    ISettings CreateDefaultSettings(string lang);
    ISettingsKeyCollection GetSettingsKeyCollection();
    IHttpClientFactory GetHttpFactory();
    IPlatformNetworkExceptionClassifier GetNetworkExceptionClassifier();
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
    /// May return null when the platform has no file preview.
    /// </summary>
    IFilePreviewHandler? CreateFilePreviewHandler(ITranslatedStringsResolver translatedStringsResolver);
    ILinkHandlingService GetLinkHandlingService(ITranslatedStringsResolver translatedStringsResolver);
    ISoundService GetSoundService();
    IInstallationSelection CreateInstallationSelection(ISettingsStore settingsStore, Installation defaultInstallation);

    /// <summary>
    /// None when the platform offers no diagnostic connection.
    /// </summary>
    IMaybe<IDiagnosticConnectionHandler> GetDiagnosticConnectionHandler();
    IUIThreadRunner GetUiThreadRunner();
    INavAppComponentMeasurer GetNavAppComponentMeasurer();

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

    /// <summary>
    /// None when the platform has no portal navigation.
    /// </summary>
    IMaybe<IPortalNavigationHandler> GetPortalNavigationHandler();

    IThemeInfoProvider GetThemeInfoProvider(IThemeManager? themeManager = null);

    IBluetoothPermissionHandler GetBluetoothPermissionHandler();

    ICryptographyProvider GetCryptoProvider();

    IEdgeSignatureVerifier GetEdgeSignatureVerifier();

    IInteractiveEncryptionService GetInteractiveEncryptionService();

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
    /// By default this builds the shared file-backed provider. Each environment's data is separated
    /// through the key provider.
    /// </summary>
    IFlowScriptLocalStorageProvider CreateFlowScriptLocalStorageProvider(IPersistentStorage flowScriptStorage, IEnvironmentKeyProvider environmentKeyProvider)
    {
        return new FlowScriptLocalStorageProvider(flowScriptStorage, environmentKeyProvider);
    }
    /// <summary>
    /// Built lazily on first call. The ??= assignment is not synchronized, so concurrent first
    /// calls may each build an instance, and the last one assigned is kept.
    /// </summary>
    static ITranslatedStringsResolver GetTranslatedStringsResolver() => _resolver ??= new TranslatedStringsResolver(new Translations(), TranslatedStringsResolver.GetImplementations());
}

/// <summary>
/// Groups the three stores a composition needs. The session storage may be null when no one is
/// signed in, and the startup code checks for that.
/// </summary>
public record StorageResolver(IPersistentStorage RootPersistentStorage, ISessionStateStorage PersistentSessionStorage, ISettingsStore SettingsStore);


/// <summary>
/// Holds a handler that can be replaced at runtime. It starts as None until a diagnostic connection
/// is set.
/// </summary>
public class DiagnosticContainer
{
    public IMaybe<IDiagnosticConnectionHandler> ConnectionHandler { get; set; } = new None<IDiagnosticConnectionHandler>();
}

public class DefaultInteractiveAuthenticationContainerFactory
    : IInteractiveAuthenticationContainerFactory
{

}

/// <summary>
/// The session storage may be null. The root storage is opened from the path on every Create call.
/// </summary>
public class PersistentStorageFactory(string path, ISessionStateStorage? sessionStorage, ISettingsStore settingsStore)
    : IStorageFactory<StorageResolver>
{
    /// <summary>
    /// This completes synchronously. It is wrapped in a ValueTask only to satisfy the async factory
    /// contract.
    /// </summary>
    public ValueTask<StorageResolver> Create() => ValueTask.FromResult(new StorageResolver(IOFilePersistentStorage.Create(path), sessionStorage, settingsStore));
}

/// <summary>
/// Starts with no navigation handler. One is set later, once a portal is available.
/// </summary>
public class PortalContainer
{
    public IMaybe<IPortalNavigationHandler> NavigationHandler { get; set; } = new None<IPortalNavigationHandler>();
}
