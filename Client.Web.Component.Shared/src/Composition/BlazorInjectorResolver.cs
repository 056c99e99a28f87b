/*
 * Supplies the browser-hosted client with the platform services its presenters request through
 * IInjectorResolver. Most services come in through the constructor from the dependency-injection
 * container and are handed back unchanged. A group of file, sound, camera and external-handling
 * services is built once in the constructor and shared across calls, while others, such as the
 * deep-link decoder, re-authenticator, logout invoker and theme info provider, are built fresh on
 * each call. Bluetooth, camera scanning and external scanners are answered with Null-named types.
 * The reader and writer getters share one lazily created interactive authentication container, and
 * two methods query the IServiceProvider at call time rather than at construction.
 */
using System;
using System.Globalization;
using System.Net.Http;
using Client.Core;
using Client.Core.Authentication;
using Client.Core.Network;
using Client.Core.Network.Edge;
using Client.Core.Network.Resilience;
using Client.Core.Storage;
using Client.Core.Telemetry;
using Client.Shared.Composition;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Misc.Locale;
using Client.Web.Component.Shared.Services;
using Engine.Scripting2.Runtime.Lib.Cryptography;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Impl.Network;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Scanner;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Syncfusion.Licensing;
using AnnotationSupports = ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File.AnnotationSupports;
using IFlowTelemetry = Telemetry.IFlowTelemetry;
using IFlowTelemetrySessionReader = Telemetry.IFlowTelemetrySessionReader;
using IFlowTelemetrySessionWriter = Telemetry.IFlowTelemetrySessionWriter;
using ITelemetryOrganizationProvider = Telemetry.ITelemetryOrganizationProvider;

namespace Client.Web.Component.Shared.Composition;

public class BlazorInjectorResolver : IInjectorResolver
{
    /// <summary>
    /// The flags are combined with bitwise OR, so GetControlPresenterModes reports all six at once.
    /// Any ControlPresenterModes value not listed here is off for this client.
    /// </summary>
    private const ControlPresenterModes ControlModes = ControlPresenterModes.LIVE
                                                       | ControlPresenterModes.PORTAL
                                                       | ControlPresenterModes.INSTALLATION_SELECTION
                                                       | ControlPresenterModes.ERROR_CATCHER
                                                       | ControlPresenterModes.NAV_APP_TITLE_SUPPORT
                                                       | ControlPresenterModes.BLUETOOTH_DEVICE;

    /// <summary>
    /// The constant has the same name as its enum type, so the initializer spells out the full
    /// namespace to name the enum rather than the constant being declared. Only PEN is reported.
    /// </summary>
    private const AnnotationSupports AnnotationSupports = ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File.AnnotationSupports.PEN;
    private const BannerSupports BannerSupport = BannerSupports.NONE;

    /// <summary>
    /// Eighteen setting keys, matched as exact strings with mixed casing. SuffixKey is also read
    /// directly by CreateWedgeScannerListener, so renaming it here alone would leave that lookup on
    /// the old name. GetSettingsKeyCollection returns this same instance on every call.
    /// </summary>
    private readonly ISettingsKeyCollection _settingsKeyCollection = new SettingsKeyCollection(
        "LanguageKey",
        "AutoLoadWorkflowsKey",
        "KeyboardCompatibility",
        "KeepAlive",
        "ErrorVibrate",
        "ErrorSound",
        "diagnosticEnabled",
        "soundOnCheckpoint",
        "GPSPosition",
        "ShowWorkflowAnimations",
        "AutoFocusInputField",
        "TestTextFocusable",
        "fullscreenMode",
        "NumberOfGridRows",
        "SuffixKey",
        "ScannerWedgeMode",
        "UserStepExpandedPerDefault",
        "ThemeKey"
    );

    private readonly IExceptionCaughtLogger _exceptionCaughtLogger;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IPlatformNetworkExceptionClassifier _networkExceptionClassifier;
    private readonly IAuthenticationRedirectCallbackResolver _authenticationRedirectCallbackResolver;
    private readonly AuthenticationBrowserInvokerHandler _authenticationBrowserInvokerHandler;
    private readonly IDialogService _dialogService;
    private readonly IDialogViewer _dialogViewer;
    private readonly IToastViewer _toastViewer;
    private readonly INavigationManager _navigationManager;
    private readonly IGpsService _gpsService;

    private readonly FilePreviewHandlerService _filePreviewHandlerService;
    private readonly ILinkHandlingService _linkHandlingService;
    private readonly ISoundService _soundService;
    private readonly StartedExecutionState _startedExecutionState;
    private readonly DiagnosticContainer _diagnosticContainer;
    private readonly IExecutionRunState _executionRunState;
    private readonly PortalContainer _portalContainer;
    private readonly ThemeScriptHelper _themeScriptHelper;
    private readonly IExternalHandlingService _externalHandlerService;
    private readonly IFileReader _fileReader;
    private readonly ICameraService _cameraService;
    private readonly IFileProviderService _fileProviderService;
    private readonly IFilePicker _filePicker;
    private readonly IFileResizer _fileResizerService;
    private readonly IInteractiveEncryptionService _encryptionService;
    /// <summary>
    /// This is the only mutable service field. It stays null until the first call to
    /// GetInteractiveAuthenticationReader or GetInteractiveAuthenticationWriter, and both methods
    /// then return this one object.
    /// </summary>
    private IInteractiveAuthenticationContainer? _interactiveAuthenticationContainer;
    private readonly IInteractiveAuthenticationContainerFactory _interactiveAuthenticationContainerFactory;
    private readonly IDeviceConnectivityProvider _deviceConnectivityProvider;
    private readonly ICryptographyProvider _cryptographyProvider;
    private readonly IEdgeSignatureVerifier _edgeSignatureVerifier;
    private readonly IServiceProvider _serviceProvider;
    private readonly IFlowTelemetry _flowTelemetry;
    private readonly IFlowTelemetrySessionWriter _telemetrySessionWriter;
    private readonly IFlowTelemetrySessionReader _telemetrySessionReader;
    private readonly ITelemetryOrganizationProvider _telemetryOrganizationProvider;
    /// <summary>
    /// One instance answers both CreateBluetoothConnectionService and
    /// CreateBluetoothScanningService.
    /// </summary>
    private readonly NullBluetoothService _bluetoothService = new NullBluetoothService();
    private readonly IUIThreadRunner _uiThreadRunner;

    /// <summary>
    /// jsRuntime is not stored. It is consumed only by the FilePreviewHandlerService built below.
    /// </summary>
    public BlazorInjectorResolver(IExceptionCaughtLogger exceptionCaughtLogger,
        IHttpClientFactory httpClientFactory,
        IPlatformNetworkExceptionClassifier networkExceptionClassifier,
        IAuthenticationRedirectCallbackResolver authenticationRedirectCallbackResolver,
        AuthenticationBrowserInvokerHandler authenticationBrowserInvokerHandler,
        IDialogService dialogService,
        IDialogViewer dialogViewer,
        IToastViewer toastViewer,
        INavigationManager navigationManager,
        IGpsService gpsService,
        IJSRuntime jsRuntime,
        ILinkHandlingService linkHandlingService,
        StartedExecutionState startedExecutionState,
        DiagnosticContainer diagnosticContainer,
        IExecutionRunState executionRunState,
        PortalContainer portalContainer,
        ThemeScriptHelper themeScriptHelper,
        IInteractiveEncryptionService encryptionService,
        IInteractiveAuthenticationContainerFactory interactiveAuthenticationContainerFactory,
        IDeviceConnectivityProvider deviceConnectivityProvider,
        ICryptographyProvider cryptographyProvider,
        IEdgeSignatureVerifier edgeSignatureVerifier,
        IServiceProvider serviceProvider,
        IFlowTelemetry flowTelemetry,
        IFlowTelemetrySessionWriter flowTelemetrySessionWriter,
        IFlowTelemetrySessionReader flowTelemetrySessionReader,
        ITelemetryOrganizationProvider telemetryOrganizationProvider,
        IUIThreadRunner uiThreadRunner)
    {
        _exceptionCaughtLogger = exceptionCaughtLogger;
        _httpClientFactory = httpClientFactory;
        _networkExceptionClassifier = networkExceptionClassifier;
        _authenticationRedirectCallbackResolver = authenticationRedirectCallbackResolver;
        _authenticationBrowserInvokerHandler = authenticationBrowserInvokerHandler;
        _dialogService = dialogService;
        _dialogViewer = dialogViewer;
        _toastViewer = toastViewer;
        _navigationManager = navigationManager;
        _gpsService = gpsService;
        _linkHandlingService = linkHandlingService;
        _startedExecutionState = startedExecutionState;
        _diagnosticContainer = diagnosticContainer;
        _executionRunState = executionRunState;
        _portalContainer = portalContainer;
        _themeScriptHelper = themeScriptHelper;
        _encryptionService = encryptionService;
        _interactiveAuthenticationContainerFactory = interactiveAuthenticationContainerFactory;
        _deviceConnectivityProvider = deviceConnectivityProvider;
        _cryptographyProvider = cryptographyProvider;
        _edgeSignatureVerifier = edgeSignatureVerifier;
        _serviceProvider = serviceProvider;
        _flowTelemetry = flowTelemetry;
        _telemetrySessionWriter = flowTelemetrySessionWriter;
        _telemetrySessionReader = flowTelemetrySessionReader;
        _telemetryOrganizationProvider = telemetryOrganizationProvider;
        _uiThreadRunner = uiThreadRunner;
        // This relies on _exceptionCaughtLogger having been assigned above. Moving this line
        // before that assignment would pass null to the resizer.
        _fileResizerService = new FileResizerService(_exceptionCaughtLogger);
        // Built once here, so every CreateFilePreviewHandler call returns this same handler
        // regardless of the translator passed in.
        _filePreviewHandlerService =
            new FilePreviewHandlerService(jsRuntime);
        _soundService = new SoundService();
        _externalHandlerService = new ExternalHandlingService();
        _fileReader = new FileReaderService();
        _cameraService = new CameraService();
        _fileProviderService = new WebFileProviderService();
        _filePicker = new FilePickerService();

        // Registration runs in the constructor, so it happens once for each resolver instance that
        // is created.
        SyncfusionLicenseProvider.RegisterLicense(
            "YOUR_SYNCFUSION_LICENSE_KEY");
    }

    public IExceptionCaughtLogger GetLogger()
    {
        return _exceptionCaughtLogger;
    }

    public string GetLanguageCode()
    {
        // Reads the current thread culture at call time, for example "de-DE". It is not cached, so
        // a culture change is reflected on the next call.
        return CultureInfo.CurrentCulture.Name;
    }

    public ISettings CreateDefaultSettings(string lang)
    {
        // The caller's language goes into DefaultSettings, which is wrapped by the web settings
        // type. A new settings object is built on every call.
        return new WebSettingsFromStoreWithDefaults(new DefaultSettings(lang));
    }

    public ISettingsKeyCollection GetSettingsKeyCollection()
    {
        return _settingsKeyCollection;
    }

    public IHttpClientFactory GetHttpFactory()
    {
        return _httpClientFactory;
    }

    public IPlatformNetworkExceptionClassifier GetNetworkExceptionClassifier()
    {
        return _networkExceptionClassifier;
    }

    public string GetCallbackUrl()
    {
        // Delegates to the injected resolver on each call, so the URL is not cached here.
        return _authenticationRedirectCallbackResolver.GetOpenIdCallback();
    }

    public IAuthenticationInvoker GetAuthenticationInvoker()
    {
        // The same handler object is returned here and by GetAuthenticationCallbackHandler, so
        // starting a login and receiving its callback go through one instance.
        return _authenticationBrowserInvokerHandler;
    }

    public IAuthenticationCallbackHandler GetAuthenticationCallbackHandler()
    {
        return _authenticationBrowserInvokerHandler;
    }

    public IDeepLinkUrlDecoder GetDeepLinkDecoder()
    {
        // A new decoder is created on every call.
        return new DeepLinkUrlDecoder();
    }

    public string GetFilesRootPath()
    {
        // A fixed string is returned whatever the environment.
        return "rootPath";
    }

    public IReAuthenticator CreateReAuthenticator(IOidcLoginHandler oidcLoginHandler,
        ITranslatedStringsResolver translatedStringsResolver)
    {
        // The dialog viewer combines the injected MudBlazor dialog service with the caller's
        // translator, and a new pair is built per call.
        return new WebReAuthenticator(oidcLoginHandler, new AuthenticatorDialogViewer(_dialogService, translatedStringsResolver));
    }

    public ILogOutInvoker CreateLogOutInvoker(IAppSource appSource)
    {
        // The logout invoker receives the navigation manager and logger held by this resolver,
        // together with the caller's app source.
        return new WebLogoutInvoker(appSource, _navigationManager, _exceptionCaughtLogger);
    }

    public IBluetoothConnectionService CreateBluetoothConnectionService(
        ITranslatedStringsResolver translatedStringsResolver)
    {
        // The translator argument is ignored, and the shared Null-named Bluetooth instance is
        // returned.
        return _bluetoothService;
    }

    public IBluetoothScanningService CreateBluetoothScanningService(ITranslatedStringsResolver translatedStringsResolver)
    {
        return _bluetoothService;
    }

    public IExternalScannerService GetZebraScannerService()
    {
        // A new instance is created per call, so callers do not share one scanner object.
        return new NullBluetoothScannerManager();
    }

    public IDialogViewer GetDialogViewerBroadcaster(ITranslatedStringsResolver translatedStringsResolver)
    {
        // The translator argument is ignored. Every caller gets the injected viewer, so dialogs
        // from any presenter go through it.
        return _dialogViewer;
    }

    public IToastViewer GetToastViewerBroadcaster()
    {
        return _toastViewer;
    }

    public IGpsService CreateGpsService(ITranslatedStringsResolver translatedStringsResolver)
    {
        return _gpsService;
    }

    public ICameraScannerService CreateCameraScannerService(ITranslatedStringsResolver translatedStringsResolver,
        ISettingsStore settingsStore)
    {
        // Both arguments are ignored, and a new instance is returned per call.
        return new NullCameraScannerService();
    }

    public IFileResizer GetFileResizer()
    {
        return _fileResizerService;
    }

    public IFilePreviewHandler CreateFilePreviewHandler(ITranslatedStringsResolver translatedStringsResolver)
    {
        return _filePreviewHandlerService;
    }

    public ILinkHandlingService GetLinkHandlingService(ITranslatedStringsResolver translatedStringsResolver)
    {
        return _linkHandlingService;
    }

    public ISoundService GetSoundService()
    {
        return _soundService;
    }

    public IInstallationSelection CreateInstallationSelection(ISettingsStore settingsStore,
        Installation defaultInstallation)
    {
        return new WebInstallationSelection(settingsStore, defaultInstallation);
    }

    public IMaybe<IDiagnosticConnectionHandler> GetDiagnosticConnectionHandler()
    {
        // The container's property is read on each call instead of being captured at construction,
        // so a handler set on the container later is seen by later calls.
        return _diagnosticContainer.ConnectionHandler;
    }

    public IUIThreadRunner GetUiThreadRunner()
    {
        return _uiThreadRunner;
    }

    public INavAppComponentMeasurer GetNavAppComponentMeasurer()
    {
        return new NavAppComponentMeasurer();
    }

    public IAutoFocusControlHandler CreateAutoFocusControlHandler(SettingsFromStoreWithDefaults settings)
    {
        // Each call wraps the given settings in a new web handler.
        return new WebAutoFocusControlHandler(settings);
    }

    public IExternalStateService CreateExternalStateService(ISettingsStore settingsStore)
    {
        return new ExternalStateService(settingsStore);
    }

    public IExternalHandlingService CreateExternalHandlingService(ITranslatedStringsResolver translatedStringsResolver,
        IExternalStateService externalStateService)
    {
        // The arguments are ignored, and the instance built in the constructor is returned.
        return _externalHandlerService;
    }

    public IFileReader GetFileReader()
    {
        return _fileReader;
    }

    public ICameraService CreateCameraService(IGpsService gpsService, ISettings settings,
        ITranslatedStringsResolver translatedStringsResolver)
    {
        // The GPS service, settings and translator are ignored. The camera service was built in
        // the constructor without them.
        return _cameraService;
    }

    public IFileProviderService GetFileProviderService()
    {
        return _fileProviderService;
    }

    public IFilePicker GetFilePicker(ITranslatedStringsResolver translatedStringsResolver)
    {
        return _filePicker;
    }

    public ControlPresenterModes GetControlPresenterModes()
    {
        return ControlModes;
    }


    public AnnotationSupports GetAnnotationSupports()
    {
        return AnnotationSupports;
    }

    public BannerSupports GetBannerSupport()
    {
        return BannerSupport;
    }

    public StartedExecutionState GetStartedExecutionState()
    {
        return _startedExecutionState;
    }

    public IExternalScanner GetExternalScanner()
    {
        return new NullExternalScanner();
    }

    public IWedgeScannerListener CreateWedgeScannerListener(ISettingsStore settingsStore, ISettings settings)
    {
        // The suffix lambda reads the store each time the listener invokes it, so a changed
        // SuffixKey takes effect without rebuilding the listener. When the store has no SuffixKey
        // value, Otherwise supplies ";".
        return new SettingsAwareWedgeScannerListener(settings,
            () => settingsStore.GetString("SuffixKey").Otherwise(";"));
    }

    public bool GetSupportsDiagnosticPanel()
    {
        // This is a constant true, so the diagnostic panel is always reported as supported.
        return true;
    }

    public IExecutionRunState GetExecutionRunState()
    {
        return _executionRunState;
    }

    /// <summary>
    /// The starter state registered in the container, so 011's presenters and the components share one.
    /// </summary>
    public IExecutionStarterState GetExecutionStarterState()
    {
        // The service is resolved from the container on each call. GetRequiredService throws if
        // IExecutionStarterState was never registered.
        return _serviceProvider.GetRequiredService<IExecutionStarterState>();
    }

    public IMaybe<IPortalNavigationHandler> GetPortalNavigationHandler()
    {
        // As with the diagnostic handler, the Maybe is read from the container at call time.
        return _portalContainer.NavigationHandler;
    }

    public IThemeInfoProvider GetThemeInfoProvider(IThemeManager? themeManager = null)
    {
        // The themeManager argument is ignored. A new provider wrapping the shared script helper
        // is built per call.
        return new WebThemeInfoProvider(_themeScriptHelper);
    }

    public IBluetoothPermissionHandler GetBluetoothPermissionHandler()
    {
        // A new instance is created per call.
        return new NullBluetoothPermissionHandler();
    }

    public ICryptographyProvider GetCryptoProvider()
    {
        return _cryptographyProvider;
    }

    public IEdgeSignatureVerifier GetEdgeSignatureVerifier()
    {
        return _edgeSignatureVerifier;
    }

    public IInteractiveEncryptionService GetInteractiveEncryptionService()
    {
        return _encryptionService;
    }

    public IInteractiveAuthenticationReader GetInteractiveAuthenticationReader(
        ApplicationStateContainer container)
    {
        // With ??=, the first call to either this method or the writer decides which container the
        // factory receives. A later call passing a different container still gets the object
        // created from the first one.
        return _interactiveAuthenticationContainer ??=
            _interactiveAuthenticationContainerFactory.Create(container);
    }

    public IInteractiveAuthenticationWriter GetInteractiveAuthenticationWriter(
        ApplicationStateContainer container)
    {
        // This shares the same field as the reader method, so the writer and reader are one
        // object, and values written through it can be read back through the reader.
        return _interactiveAuthenticationContainer ??=
            _interactiveAuthenticationContainerFactory.Create(container);
    }

    public IDeviceConnectivityProvider GetDeviceConnectivityProvider()
    {
        return _deviceConnectivityProvider;
    }

    public string GetClientVersion()
    {
        return typeof(BlazorInjectorResolver).Assembly.GetName().Version?.ToString() ?? "-";
    }

    public IAppForegroundStateProvider GetAppForegroundStateProvider()
    {
        // The app is always reported as in the foreground, through a new provider created per
        // call.
        return new AlwaysForegroundStateProvider();
    }

    /// <summary>
    /// These four expression-bodied getters return the telemetry services injected in the
    /// constructor.
    /// </summary>
    public IFlowTelemetry GetTelemetry() => _flowTelemetry;
    public IFlowTelemetrySessionWriter GetTelemetrySessionWriter() => _telemetrySessionWriter;
    public ITelemetryOrganizationProvider GetTelemetryOrganizationProvider() => _telemetryOrganizationProvider;
    public IFlowTelemetrySessionReader GetTelemetrySessionReader() => _telemetrySessionReader;

    public IFlowScriptLocalStorageProvider CreateFlowScriptLocalStorageProvider(
        IPersistentStorage flowScriptStorage,
        IEnvironmentKeyProvider environmentKeyProvider)
    {
        // GetService returns null when no such factory delegate is registered. Only the
        // environment key provider is passed to the factory, and flowScriptStorage is not.
        var factory = _serviceProvider.GetService<Func<IEnvironmentKeyProvider, IFlowScriptLocalStorageProvider>>();
        // The default provider built from both arguments is used if no factory is registered or if
        // the factory itself returns null.
        return factory?.Invoke(environmentKeyProvider)
               ?? new FlowScriptLocalStorageProvider(flowScriptStorage, environmentKeyProvider);
    }
}
