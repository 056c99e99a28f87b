/*
 * Acts as the composition root for the client's presentation layer. It takes every shared service
 * through its constructor and builds presenters, their bridges and the services behind them on
 * demand. Most of these objects are held in ReuseProxy fields keyed by the UniqueEnvironmentKey
 * that the environment key provider reports at the moment of each call. Creation runs as chains of
 * Get and Create methods; the home presenter, for example, pulls in the home bridge, job manager,
 * application service and preload service. After the cleanup service finishes, SessionStateChanged
 * empties the environment-scoped proxies and the memory cache so later requests build fresh
 * objects. During an execution, control presenters are stored in id-keyed proxies and announced
 * through receivers, and the public getters read them back; SetExecutionStartInfo must run before
 * GetExecutionPresenter.
 */
using Client.Core;
using Client.Core.Applications;
using Client.Core.Diagnostic;
using Client.Core.Execution;
using Client.Core.Inbox;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Script;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Shared.FlexboxEngine;
using Client.Glossary;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.BLE.Picker;
using ElbeRix.Flow.Client.Presenter.Diagnostic;
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Branding;
using ElbeRix.Flow.Client.Presenter.Impl.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Logic;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Flow.Client.Presenter.Impl.HomeNav;
using ElbeRix.Flow.Client.Presenter.Impl.Launch;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.Impl.Org;
using ElbeRix.Flow.Client.Presenter.Impl.Profile;
using ElbeRix.Flow.Client.Presenter.Impl.Script;
using ElbeRix.Flow.Client.Presenter.Impl.Search;
using ElbeRix.Flow.Client.Presenter.Impl.Settings;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Scanner;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.Branding;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling.Launch;
using ElbeRix.Flow.Client.Presenter.Shared.Feedback;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using System.Runtime.CompilerServices;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.State;
using ElbeRix.Flow.Engine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Channels;

namespace Client.Shared.Composition;

/// <summary>
/// TStorage has no constraint and the class never calls into it. The resolver given to the
/// constructor is only stored and handed back, with its own type, by GetStorageResolver.
/// </summary>
public class CompositionService<TStorage>
{
    private readonly TStorage _storageResolver;
    private readonly IApplicationStateReader _applicationStateReader;
    private readonly SessionStateSwitcher _sessionStateSwitcher;
    private readonly ICustomerEnvironmentsProvider _customerEnvironmentsProvider;
    private readonly ILogOutInvoker _logOutInvoker;
    private readonly ITranslatedStringsResolver _translatedStringsResolver;
    private readonly IExceptionCatcher _exceptionCatcher;
    private readonly ILoginStateMemory _loginStateMemory;
    private readonly ILoginService _loginService;
    private readonly IInstallationSelection _installationSelection;
    private readonly IDialogViewer _dialogBroadcaster;
    private readonly ILoggingOutState _loggingOutState;
    private readonly IReloadService _reloadService;
    private readonly ISettingsStore _settingsStore;
    /// <summary>
    /// Shared by every LogoManager that CreateLogoManager builds, so logo loads keyed by
    /// OrganizationId go through this one instance.
    /// </summary>
    private readonly LoadManager<OrganizationId> _loadManager;
    private readonly ILogoReader _logoReader;
    private readonly ILogoDownloader _logoDownloader;
    private readonly ISoundService _soundService;
    private readonly ISettings _settings;
    private readonly IUIThreadRunner _uiThreadRunner;
    private readonly IGpsService _gpsService;
    private readonly IToastViewer _toastViewer;
    private readonly IFileResizer _fileResizer;
    private readonly ILinkHandlingService _linkHandlingService;
    private readonly IExternalHandlingService _externalHandlingService;
    private readonly IFileReader _fileReader;
    private readonly ICameraScannerService _cameraScannerService;
    private readonly ICameraService _cameraService;
    private readonly IFileProviderService _fileProviderService;
    private readonly IFilePicker _filePicker;
    private readonly IFilePreviewHandler _filePreviewHandler;
    private readonly IExceptionCaughtLogger _exceptionCaughtLogger;
    private readonly IGridViewModeProvider _gridViewModeProvider;
    private readonly IBreakpointService _breakpointService;
    private readonly IScannerIntention _scannerIntention;
    private readonly IBluetoothScanningService _bluetoothScanningService;
    private readonly IBluetoothConnectionService _bluetoothConnectionService;
    private readonly IExternalScannerService _externalScannerService;
    /// <summary>
    /// Shared by the execution bridge, the control-free execution presenter setup and the BLE
    /// device picker, whose DevicePicked handler comes from this object. It is also exposed through
    /// GetBleIntention.
    /// </summary>
    private readonly BleIntention _bleIntention;
    private readonly IDeepLinkService _deepLinkService;
    private readonly IOnlineStatusProvider _onlineStatusProvider;
    private readonly IAutoFocusControlHandler _autoFocusControlHandler;
    private readonly IRequestReloadState _requestReloadState;
    /// <summary>
    /// The same modes object configures both the control presenter factory and the
    /// ExecutionViewPresenter.
    /// </summary>
    private readonly ControlPresenterModes _controlPresenterModes;
    private readonly AnnotationSupports _annotationSupports;
    private readonly BannerSupports _bannerSupports;
    private readonly IExecutionRunState _executionRunState;
    private readonly IExecutionStarterState _executionStarterState;
    /// <summary>
    /// One trigger container is passed to every ExecutionBridge, so all executions built here share
    /// it.
    /// </summary>
    private readonly TriggerContainer<UserStepRestingStateId> _triggerContainer;
    /// <summary>
    /// Supplied from outside and keyed by root job id. CreateExecutionPresenter adds an entry on
    /// first use, and nothing in this class removes one.
    /// </summary>
    private readonly Dictionary<Guid, IPinnedStepMemory> _pinnedStepMemories;
    /// <summary>
    /// Written by SetExecutionStartInfo and read by GetExecutionPresenter, where its value becomes
    /// the proxy key for the execution presenter.
    /// </summary>
    private readonly StartedExecutionState _startedExecutionState;
    private readonly ITokenStateProvider _tokenStateProvider;
    private readonly IExternalScanner _externalScanner;
    private readonly IWedgeScannerListener _wedgeScannerListener;
    /// <summary>
    /// Decides in CreateExecutionPresenter whether the execution presenter receives a
    /// DiagnosticPanelFactory or None.
    /// </summary>
    private readonly bool _supportsDiagnosticPanel;
    /// <summary>
    /// This handler may be absent. It is passed unchanged to the inbox, script, diagnostic and
    /// execution presenters, which handle the None case themselves.
    /// </summary>
    private readonly IMaybe<IDiagnosticConnectionHandler> _diagnosticConnectionHandler;
    private readonly IMaybe<IPortalNavigationHandler> _portalNavigationHandler;
    private readonly EnvironmentSelection _environmentSelection;
    private readonly IExternalStateService _externalStateService;
    private readonly IThemeManager _themeManager;
    private readonly IBluetoothPermissionHandler _bluetoothPermissionHandler;
    private readonly ICancellationStateQuerist _cancellationStateQuerist;
    /// <summary>
    /// Cleared at the end of SessionStateChanged together with the proxies.
    /// </summary>
    private readonly MemoryCache _memoryCache;
    /// <summary>
    /// Source of the current UniqueEnvironmentKey. Every getter that takes no key argument asks it
    /// at call time, so a change of environment changes which proxy entry is used.
    /// </summary>
    private readonly IEnvironmentKeyProvider _environmentKeyProvider;
    private readonly IPreloadStorageProvider _preloadStorageProvider;
    private readonly ITreasureDownloadService _treasureDownloadService;
    private readonly IPreloadProcessStatusManager _preloadProcessStatusManager;
    private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;
    private readonly IQueuedExecutionScheduler _queuedExecutionScheduler;
    private readonly AppSupplier _appSupplier;
    private readonly LibraryItemDownloadService _libraryItemDownloadService;
    private readonly ExecutionService _executionService;
    private readonly EngineRuntimeOptionsProvider _engineRuntimeOptionsProvider;
    private readonly IPreloadConfigurationService _preloadConfigurationService;
    private readonly QueuedExecutionService _queuedExecutionService;
    private readonly ISettingsKeyCollection _settingsKeyCollection;
    private readonly PreloadExpirationChecker _preloadExpirationChecker;
    private readonly IPreloadApplicationChangedEventHandler _preloadApplicationChangedPublisher;
    private readonly TimeProvider _timeProvider;
    private readonly IDiagnosticSessionDataFetcher _diagnosticSessionDataFetcher;
    private readonly ILinkWriter _linkWriter;
    private readonly ILinkProvider _linkProvider;
    private readonly InboxStorage _inboxStorage;
    private readonly IFlowScriptLocalStorageProvider _flowScriptLocalStorageProvider;
    private readonly IBackgroundTaskRunner _backgroundTaskRunner;
    private readonly IApplicationLinkService _applicationLinkService;
    private readonly ILanguageService _languageService;
    private readonly IDiagnosticEnabledChecker _diagnosticEnabledChecker;
    private readonly PresenterActionFactory _presenterActionFactory;
    private readonly FailureMessageFactory _failureMessageFactory;
    private readonly INavAppComponentMeasurer _navAppComponentMeasurer;
    /// <summary>
    /// Created lazily by GetLoginViewPresenter and then kept for the lifetime of this object. It is
    /// not a proxy, so SessionStateChanged does not touch it.
    /// </summary>
    private ILoginViewPresenter? _loginViewPresenter = null;

    /// <summary>
    /// Each ReuseProxy caches one kind of object under a key, and its constructor flag tells it
    /// whether to dispose of an old value. The home and search bridges, execution presenter, home
    /// presenter, inbox service, preload service, expiration check scheduler and camera annotation
    /// presenter use true; all the others use false.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, HomeViewBridge> _homeViewBridge =
        new ReuseProxy<UniqueEnvironmentKey, HomeViewBridge>(shouldDisposeOfOldValue: true);

    /// <summary>
    /// Read by CreateSearchViewPresenter, so a rebuilt search presenter for the same environment
    /// key can use the bridge that is already stored.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, SearchViewBridge> _searchViewBridge =
        new ReuseProxy<UniqueEnvironmentKey, SearchViewBridge>(shouldDisposeOfOldValue: true);

    /// <summary>
    /// Its factory ignores the key, because SettingsViewBridge only needs the script local storage
    /// provider.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, SettingsViewBridge> _settingsViewBridge =
        new ReuseProxy<UniqueEnvironmentKey, SettingsViewBridge>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// Read by CreateSyncWorkViewPresenter through a factory that ignores the key.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, SyncWorkViewBridge> _syncWorkViewBridge =
        new ReuseProxy<UniqueEnvironmentKey, SyncWorkViewBridge>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// Keyed by the ExecutionStartInfo held in _startedExecutionState, so setting a different start
    /// info causes a new presenter to be built. The proxy's Clear is handed to each
    /// ExecutionBridge.
    /// </summary>
    private readonly ReuseProxy<ExecutionStartInfo, IExecutionViewPresenter> _executionViewPresenter =
        new ReuseProxy<ExecutionStartInfo, IExecutionViewPresenter>(shouldDisposeOfOldValue: true);

    /// <summary>
    /// Keyed by environment and cleared on session change.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, IHomeNavControllerPresenter> _homeNavViewPresenter =
        new ReuseProxy<UniqueEnvironmentKey, IHomeNavControllerPresenter>(shouldDisposeOfOldValue: false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IHomeViewPresenter> _homeViewPresenter =
        new ReuseProxy<UniqueEnvironmentKey, IHomeViewPresenter>(shouldDisposeOfOldValue: true);

    /// <summary>
    /// Keyed by OrganizationId rather than environment key, and not listed in SessionStateChanged.
    /// </summary>
    private readonly ReuseProxy<OrganizationId, IEnvironmentViewPresenter> _environmentViewPresenter =
        new ReuseProxy<OrganizationId, IEnvironmentViewPresenter>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// Keyed by package id. Each presenter captures the environment key that was current when it
    /// was built, and SessionStateChanged clears all of them.
    /// </summary>
    private readonly ReuseProxy<ApplicationPackageId, IApplicationPackageContentPresenter>
        _applicationPackageContentPresenter =
            new ReuseProxy<ApplicationPackageId, IApplicationPackageContentPresenter>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// Keyed by start parameters. The only clearing call is the callback that CreateNavAppService
    /// gives to NavAppService.
    /// </summary>
    private readonly ReuseProxy<NavAppExecutionStartParameters, INavAppExecutionViewPresenter>
        _navAppExecutionViewPresenter =
            new ReuseProxy<NavAppExecutionStartParameters, INavAppExecutionViewPresenter>(false);

    /// <summary>
    /// Not cleared by SessionStateChanged. The home nav presenter instead receives this proxy's
    /// ForceClear as a callback.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, IProfileViewPresenter> _profileViewPresenter =
        new ReuseProxy<UniqueEnvironmentKey, IProfileViewPresenter>(shouldDisposeOfOldValue: false);

    private readonly ReuseProxy<UniqueEnvironmentKey, ISearchViewPresenter> _searchViewPresenter =
        new ReuseProxy<UniqueEnvironmentKey, ISearchViewPresenter>(shouldDisposeOfOldValue: false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IDiagnosticConnectionPresenter> _diagnosticPresenter =
        new ReuseProxy<UniqueEnvironmentKey, IDiagnosticConnectionPresenter>(shouldDisposeOfOldValue: false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IMyDataViewPresenter> _myDataViewPresenter =
        new ReuseProxy<UniqueEnvironmentKey, IMyDataViewPresenter>(shouldDisposeOfOldValue: false);

    private readonly ReuseProxy<UniqueEnvironmentKey, ILocalDataViewPresenter> _localDataViewPresenter =
        new ReuseProxy<UniqueEnvironmentKey, ILocalDataViewPresenter>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// One local data content presenter per AppId, cleared on session change.
    /// </summary>
    private readonly ReuseProxy<AppId, ILocalDataContentViewPresenter>
        _localDataContentViewPresenter =
            new ReuseProxy<AppId, ILocalDataContentViewPresenter>(shouldDisposeOfOldValue: false);

    private readonly ReuseProxy<UniqueEnvironmentKey, ISyncWorkViewPresenter>
        _syncWorkViewPresenter =
            new ReuseProxy<UniqueEnvironmentKey, ISyncWorkViewPresenter>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// One sync work content presenter per ExecutionId, cleared on session change.
    /// </summary>
    private readonly ReuseProxy<ExecutionId, ISyncWorkContentViewPresenter>
        _syncWorkContentViewPresenter =
            new ReuseProxy<ExecutionId, ISyncWorkContentViewPresenter>(shouldDisposeOfOldValue: false);

    private readonly ReuseProxy<UniqueEnvironmentKey, ISettingsViewPresenter> _settingsViewPresenter =
        new ReuseProxy<UniqueEnvironmentKey, ISettingsViewPresenter>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// Keyed by InboxTransition, so each distinct transition value gets its own presenter.
    /// </summary>
    private readonly ReuseProxy<InboxTransition, IInboxViewPresenter> _inboxViewPresenter =
        new ReuseProxy<InboxTransition, IInboxViewPresenter>(false);

    /// <summary>
    /// Presenters here are built from grid containers that an execution stored earlier in
    /// _gridPresenter.
    /// </summary>
    private readonly ReuseProxy<GridInstanceId, IGridFullscreenViewPresenter> _gridFullscreenViewPresenter =
        new ReuseProxy<GridInstanceId, IGridFullscreenViewPresenter>(false);

    /// <summary>
    /// The recent-app, favorite and inbox task generator proxies are not listed in
    /// SessionStateChanged, so they keep their values across cleanups.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, IRecentApplicationService> _recentAppService =
        new ReuseProxy<UniqueEnvironmentKey, IRecentApplicationService>(false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IFavoriteService> _favoriteService =
        new ReuseProxy<UniqueEnvironmentKey, IFavoriteService>(false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IInboxTaskGenerator> _inboxTaskGenerator =
        new ReuseProxy<UniqueEnvironmentKey, IInboxTaskGenerator>(false);

    /// <summary>
    /// Disposes of old values and is cleared on session change, like the preload service it depends
    /// on.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, IInboxService> _inboxService =
        new ReuseProxy<UniqueEnvironmentKey, IInboxService>(true);

    private readonly ReuseProxy<UniqueEnvironmentKey, IJobManager> _jobManager =
        new ReuseProxy<UniqueEnvironmentKey, IJobManager>(false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IApplicationService> _applicationService =
        new ReuseProxy<UniqueEnvironmentKey, IApplicationService>(false);

    /// <summary>
    /// The preload processer, dependency downloader and sync work manager are per environment and
    /// cleared on session change.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, IPreloadProcesser> _preloadProcesser =
        new ReuseProxy<UniqueEnvironmentKey, IPreloadProcesser>(false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IOfflineDependencyDownloader> _offlineDependencyDownloader =
        new ReuseProxy<UniqueEnvironmentKey, IOfflineDependencyDownloader>(false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IPreloadService> _preloadService =
        new ReuseProxy<UniqueEnvironmentKey, IPreloadService>(true);

    private readonly ReuseProxy<UniqueEnvironmentKey, ISyncWorkManager> _syncWorkManager =
        new ReuseProxy<UniqueEnvironmentKey, ISyncWorkManager>(false);

    private readonly ReuseProxy<UniqueEnvironmentKey, IPreloadExpirationCheckScheduler> _preloadExpirationCheckScheduler =
        new ReuseProxy<UniqueEnvironmentKey, IPreloadExpirationCheckScheduler>(true);

    /// <summary>
    /// Keyed by the BLE service and characteristic pair, although the built presenter only receives
    /// the service id.
    /// </summary>
    private readonly ReuseProxy<(ServiceId serviceId, CharacteristicId characteristicId), IBleDevicePickerPresenter>
        _bleDevicePickerPresenter =
            new ReuseProxy<(ServiceId serviceId, CharacteristicId characteristicId), IBleDevicePickerPresenter>(
                shouldDisposeOfOldValue: false);

    /// <summary>
    /// Filled only by Put in the grid show-all callback of CreateExecutionPresenter, and read by
    /// GetFullscreenGridContainer.
    /// </summary>
    private readonly ReuseProxy<GridInstanceId, GridContainer> _gridPresenter =
        new ReuseProxy<GridInstanceId, GridContainer>(false);

    /// <summary>
    /// Filled by the grid open-row callback, keyed by row id alone, and read by
    /// GetGridDetailPresenter.
    /// </summary>
    private readonly ReuseProxy<GridRowId, IGridDetailPresenter> _gridDetailPresenter =
        new ReuseProxy<GridRowId, IGridDetailPresenter>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// Filled by the list show callback and read both by GetListPresenter and by
    /// GetFullscreenListSelectionPresenter.
    /// </summary>
    private readonly ReuseProxy<ListSelectionInstanceId, IListSelectionListPresenter> _listFullscreenPresenter =
        new ReuseProxy<ListSelectionInstanceId, IListSelectionListPresenter>(false);

    /// <summary>
    /// Filled by the signature show callback and read by GetSignaturePresenter.
    /// </summary>
    private readonly ReuseProxy<SignatureInstanceId, ISignatureFullscreenPresenter> _signatureFullscreenPresenter =
        new ReuseProxy<SignatureInstanceId, ISignatureFullscreenPresenter>(false);

    /// <summary>
    /// Each value is an AnnotationPresenter built inside the camera annotation callback, and the
    /// old value is disposed of when replaced.
    /// </summary>
    private readonly ReuseProxy<CameraInstanceId, IAnnotationPresenter> _cameraAnnotationPresenter =
        new ReuseProxy<CameraInstanceId, IAnnotationPresenter>(shouldDisposeOfOldValue: true);

    /// <summary>
    /// Keyed by the gallery instance Guid and filled by the gallery annotation callback.
    /// </summary>
    private readonly ReuseProxy<Guid, IAnnotationPresenter> _galleryAnnotationPresenter =
        new ReuseProxy<Guid, IAnnotationPresenter>(shouldDisposeOfOldValue: false);

    /// <summary>
    /// A plain dictionary, not a proxy. The errand list callback writes to it;
    /// GetErrandListPresenter, RemoveErrandListPresenter and ClearErrandListPresenters read and
    /// trim it; SessionStateChanged leaves it alone.
    /// </summary>
    private readonly Dictionary<Guid, ISubTaskErrandListPresenter> _errandListPresenters = new();


    /// <summary>
    /// Only stores its dependencies and wires session cleanup. cleanupService is used here and not
    /// kept in a field, and no presenter or service is built until a getter is called.
    /// </summary>
    public CompositionService(
        TStorage storageResolver,
        IApplicationStateReader applicationStateReader,
        SessionStateSwitcher sessionStateSwitcher,
        ICustomerEnvironmentsProvider customerEnvironmentsProvider,
        ILogOutInvoker logOutInvoker,
        ITranslatedStringsResolver translatedStringsResolver,
        IExceptionCatcher exceptionCatcher,
        ILoginStateMemory loginStateMemory,
        ILoginService loginService,
        IInstallationSelection installationSelection,
        IDialogViewer dialogBroadcaster,
        ILoggingOutState loggingOutState,
        IReloadService reloadService,
        ISettingsStore settingsStore,
        ILogoReader logoReader,
        LoadManager<OrganizationId> loadManager,
        ILogoDownloader logoDownloader,
        ISoundService soundService,
        ISettings settings,
        IUIThreadRunner uiThreadRunner,
        IGpsService gpsService,
        IToastViewer toastViewer,
        IFileResizer fileResizer,
        ILinkHandlingService linkHandlingService,
        IExternalHandlingService externalHandlingService,
        IFileReader fileReader,
        ICameraScannerService cameraScannerService,
        ICameraService cameraService,
        IFileProviderService fileProviderService,
        IFilePicker filePicker,
        IFilePreviewHandler filePreviewHandler,
        IExceptionCaughtLogger exceptionCaughtLogger,
        IGridViewModeProvider gridViewModeProvider,
        IBreakpointService breakpointService,
        IScannerIntention scannerIntention,
        IBluetoothScanningService bluetoothScanningService,
        IBluetoothConnectionService bluetoothConnectionService,
        IExternalScannerService externalScannerService,
        BleIntention bleIntention,
        IDeepLinkService deepLinkService,
        IOnlineStatusProvider onlineStatusProvider,
        IAutoFocusControlHandler autoFocusControlHandler,
        IRequestReloadState requestReloadState,
        ControlPresenterModes controlPresenterModes,
        AnnotationSupports annotationSupports,
        BannerSupports bannerSupports,
        IExecutionRunState executionRunState,
        IExecutionStarterState executionStarterState,
        ICleanupService cleanupService,
        TriggerContainer<UserStepRestingStateId> triggerContainer,
        Dictionary<Guid, IPinnedStepMemory> pinnedStepMemories,
        StartedExecutionState startedExecutionState,
        ITokenStateProvider tokenStateProvider,
        IExternalScanner externalScanner,
        IWedgeScannerListener wedgeScannerListener,
        bool supportsDiagnosticPanel,
        IMaybe<IDiagnosticConnectionHandler> diagnosticConnectionHandler,
        IMaybe<IPortalNavigationHandler> portalNavigationHandler,
        EnvironmentSelection environmentSelection,
        IThemeManager themeManager,
        IBluetoothPermissionHandler bluetoothPermissionHandler,
        ICancellationStateQuerist cancellationStateQuerist,
        MemoryCache memoryCache,
        IExternalStateService externalStateService,
        IEnvironmentKeyProvider environmentKeyProvider,
        IPreloadStorageProvider preloadStorageProvider,
        ITreasureDownloadService treasureDownloadService,
        IPreloadProcessStatusManager preloadProcessStatusManager,
        IQueuedExecutionStorageManager queuedExecutionStorageManager,
        ExecutionService executionService,
        EngineRuntimeOptionsProvider engineRuntimeOptionsProvider,
        QueuedExecutionScheduler queuedExecutionScheduler,
        AppSupplier appSupplier,
        PreloadConfigurationService preloadConfigurationService,
        LibraryItemDownloadService libraryItemDownloadService,
        QueuedExecutionService queuedExecutionService,
        IApplicationLinkService applicationLinkService,
        ISettingsKeyCollection settingsKeyCollection,
        PreloadExpirationChecker preloadExpirationChecker,
        IPreloadApplicationChangedEventHandler preloadApplicationChangedPublisher,
        TimeProvider timeProvider,
        IBackgroundTaskRunner backgroundTaskRunner,
        IDiagnosticSessionDataFetcher diagnosticSessionDataFetcher,
        ILinkWriter linkWriter,
        ILinkProvider linkProvider,
        InboxStorage inboxStorage,
        IFlowScriptLocalStorageProvider flowScriptLocalStorageProvider,
        ILanguageService languageService,
        IDiagnosticEnabledChecker diagnosticEnabledChecker,
        PresenterActionFactory presenterActionFactory,
        FailureMessageFactory failureMessageFactory,
        INavAppComponentMeasurer navAppComponentMeasurer)
    {
        _storageResolver = storageResolver;
        _applicationStateReader = applicationStateReader;
        _sessionStateSwitcher = sessionStateSwitcher;
        _customerEnvironmentsProvider = customerEnvironmentsProvider;
        _logOutInvoker = logOutInvoker;
        _translatedStringsResolver = translatedStringsResolver;
        _exceptionCatcher = exceptionCatcher;
        _loginStateMemory = loginStateMemory;
        _loginService = loginService;
        _installationSelection = installationSelection;
        _dialogBroadcaster = dialogBroadcaster;
        _loggingOutState = loggingOutState;
        _reloadService = reloadService;
        _settingsStore = settingsStore;
        _loadManager = loadManager;
        _logoReader = logoReader;
        _logoDownloader = logoDownloader;
        _soundService = soundService;
        _settings = settings;
        _uiThreadRunner = uiThreadRunner;
        _gpsService = gpsService;
        _toastViewer = toastViewer;
        _fileResizer = fileResizer;
        _linkHandlingService = linkHandlingService;
        _externalHandlingService = externalHandlingService;
        _fileReader = fileReader;
        _cameraScannerService = cameraScannerService;
        _cameraService = cameraService;
        _fileProviderService = fileProviderService;
        _filePicker = filePicker;
        _filePreviewHandler = filePreviewHandler;
        _exceptionCaughtLogger = exceptionCaughtLogger;
        _gridViewModeProvider = gridViewModeProvider;
        _breakpointService = breakpointService;
        _scannerIntention = scannerIntention;
        _bluetoothScanningService = bluetoothScanningService;
        _bluetoothConnectionService = bluetoothConnectionService;
        _externalScannerService = externalScannerService;
        _bleIntention = bleIntention;
        _deepLinkService = deepLinkService;
        _onlineStatusProvider = onlineStatusProvider;
        _autoFocusControlHandler = autoFocusControlHandler;
        _requestReloadState = requestReloadState;
        _controlPresenterModes = controlPresenterModes;
        _annotationSupports = annotationSupports;
        _bannerSupports = bannerSupports;
        _executionRunState = executionRunState;
        _executionStarterState = executionStarterState;
        _triggerContainer = triggerContainer;
        _pinnedStepMemories = pinnedStepMemories;
        _startedExecutionState = startedExecutionState;
        _tokenStateProvider = tokenStateProvider;
        _externalScanner = externalScanner;
        _wedgeScannerListener = wedgeScannerListener;
        _supportsDiagnosticPanel = supportsDiagnosticPanel;
        _diagnosticConnectionHandler = diagnosticConnectionHandler;
        _portalNavigationHandler = portalNavigationHandler;
        _environmentSelection = environmentSelection;
        _themeManager = themeManager;
        _bluetoothPermissionHandler = bluetoothPermissionHandler;
        _cancellationStateQuerist = cancellationStateQuerist;
        _memoryCache = memoryCache;
        _externalStateService = externalStateService;
        _environmentKeyProvider = environmentKeyProvider;
        _preloadStorageProvider = preloadStorageProvider;
        _treasureDownloadService = treasureDownloadService;
        _preloadProcessStatusManager = preloadProcessStatusManager;
        _queuedExecutionStorageManager = queuedExecutionStorageManager;
        _executionService = executionService;
        _engineRuntimeOptionsProvider = engineRuntimeOptionsProvider;
        _queuedExecutionScheduler = queuedExecutionScheduler;
        _appSupplier = appSupplier;
        _preloadConfigurationService = preloadConfigurationService;
        _libraryItemDownloadService = libraryItemDownloadService;
        _queuedExecutionService = queuedExecutionService;
        _settingsKeyCollection = settingsKeyCollection;
        _preloadExpirationChecker = preloadExpirationChecker;
        _preloadApplicationChangedPublisher = preloadApplicationChangedPublisher;
        _timeProvider = timeProvider;
        _backgroundTaskRunner = backgroundTaskRunner;
        _diagnosticSessionDataFetcher = diagnosticSessionDataFetcher;
        _linkWriter = linkWriter;
        _linkProvider = linkProvider;
        _inboxStorage = inboxStorage;
        _flowScriptLocalStorageProvider = flowScriptLocalStorageProvider;
        _languageService = languageService;
        _diagnosticEnabledChecker = diagnosticEnabledChecker;
        _presenterActionFactory = presenterActionFactory;
        _navAppComponentMeasurer = navAppComponentMeasurer;
        _applicationLinkService = applicationLinkService;
        _failureMessageFactory = failureMessageFactory;
        
        // After every cleanup run, SessionStateChanged drops the cached per-environment objects.
        // Without this callback, presenters tied to the old session would be returned again.
        cleanupService.SetAfterCleanCallback(SessionStateChanged);
        
        // Registers the code page encodings, such as Windows-1252, so that Encoding.GetEncoding
        // can resolve them on .NET Core and later. Without this registration those lookups throw.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Invoked by the cleanup service. It force-clears the environment-scoped services, then the
    /// bridges, then the presenters, and finally the memory cache, so the next getter call rebuilds
    /// against the current containers.
    /// </summary>
    private void SessionStateChanged()
    {
        _applicationService.ForceClear();
        _syncWorkManager.ForceClear();
        _jobManager.ForceClear();
        _preloadService.ForceClear();
        _preloadProcesser.ForceClear();
        _offlineDependencyDownloader.ForceClear();
        _preloadExpirationCheckScheduler.ForceClear();
        _inboxService.ForceClear();
        
        // The bridges are cleared as well as the presenters, because the home, search, sync work
        // and settings presenter factories reuse a stored bridge when one is found.
        _homeViewBridge.ForceClear();
        _searchViewBridge.ForceClear();
        _syncWorkViewBridge.ForceClear();
        _settingsViewBridge.ForceClear();
        
        _homeViewPresenter.ForceClear();
        _applicationPackageContentPresenter.ForceClear();
        _diagnosticPresenter.ForceClear();
        _searchViewPresenter.ForceClear();
        _myDataViewPresenter.ForceClear();
        _localDataViewPresenter.ForceClear();
        _localDataContentViewPresenter.ForceClear();
        _syncWorkViewPresenter.ForceClear();
        _syncWorkContentViewPresenter.ForceClear();
        
        // The login, profile, environment, nav app, grid, list, signature, annotation and BLE
        // picker proxies are not in this list and keep their contents.
        _homeNavViewPresenter.ForceClear();
        _settingsViewPresenter.ForceClear();
        _inboxViewPresenter.ForceClear();
        _memoryCache.Clear();
    }

    /// <summary>
    /// Every presenter built here receives this same factory instance.
    /// </summary>
    public PresenterActionFactory GetPresenterActionFactory()
    {
        return _presenterActionFactory;
    }
    
    /// <summary>
    /// Builds a new bridge on every call. Caching is done by _myDataViewPresenter in
    /// GetMyDataViewPresenter.
    /// </summary>
    private MyDataViewPresenter CreateMyDataViewPresenter()
    {
        return new MyDataViewPresenter(CreateMyDataViewBridge(), GetUiThreadRunner(), GetPresenterActionFactory());
    }

    private LocalDataViewPresenter CreateLocalDataViewPresenter()
    {
        // One bridge object fills two constructor parameters. The reference change listener wraps
        // the preload service of the current environment.
        var bridge = CreateLocalDataViewBridge();
        return new LocalDataViewPresenter(
            bridge,
            bridge,
            GetUiThreadRunner(),
            new PreloadReferenceChangeListener(GetPreloadService()),
            GetPreloadExpirationCheckScheduler(),
            GetPresenterActionFactory());
    }

    private MyDataViewBridge CreateMyDataViewBridge()
    {
        // Reads queued executions from the storage manager together with the application state
        // reader.
        return new MyDataViewBridge(_applicationStateReader, _queuedExecutionStorageManager);
    }

    private LocalDataViewBridge CreateLocalDataViewBridge()
    {
        return new LocalDataViewBridge(_applicationStateReader, _preloadConfigurationService, GetPreloadService());
    }

    private LocalDataContentViewBridge CreateLocalDataContentViewBridge(AppId appId)
    {
        // The preload state storage is fetched from the provider on every call rather than held in
        // a field.
        return new LocalDataContentViewBridge(appId, _preloadConfigurationService, _applicationStateReader,
            _preloadStorageProvider.GetPreloadStateStorage(), GetPreloadService());
    }

    private LocalDataContentViewPresenter CreateLocalDataContentViewPresenter(AppId appId)
    {
        var bridge = CreateLocalDataContentViewBridge(appId);
        // Builds a fresh listener around the current environment's preload service for each
        // content presenter. The scheduler comes from the per-environment proxy.
        return new LocalDataContentViewPresenter(
            bridge,
            bridge,
            GetUiThreadRunner(),
            new PreloadReferenceChangeListener(GetPreloadService()),
            _translatedStringsResolver,
            GetPreloadExpirationCheckScheduler(),
            GetPresenterActionFactory());
    }

    private SyncWorkViewPresenter CreateSyncWorkViewPresenter()
    {
        // The bridge is fetched from _syncWorkViewBridge under the current key, so a rebuilt
        // presenter for the same environment can reuse a stored bridge.
        return new SyncWorkViewPresenter(
            _syncWorkViewBridge.Get(_environmentKeyProvider.GetCurrentEnvironmentKey(), _ => CreateSyncWorkViewBridge()),
            GetUiThreadRunner());
    }

    private SyncWorkViewBridge CreateSyncWorkViewBridge()
    {
        // GetClientStateContainer throws ProgrammerSanityException when there is no client
        // container, so this needs an active session.
        return new SyncWorkViewBridge(GetClientStateContainer(), _queuedExecutionService);
    }

    private SyncWorkContentViewBridge CreateSyncWorkContentViewBridge(ExecutionId executionId)
    {
        // The bridge is tied to one execution id and uses the failure message factory to turn
        // failures into text.
        return new SyncWorkContentViewBridge(GetClientStateContainer(), executionId, _queuedExecutionService,
            _failureMessageFactory);
    }

    private SyncWorkContentViewPresenter CreateSyncWorkContentViewPresenter(ExecutionId executionId)
    {
        var bridge = CreateSyncWorkContentViewBridge(executionId);
        // The bridge fills both bridge parameters. The dialog viewer comes through the public
        // getter, which returns the same field.
        return new SyncWorkContentViewPresenter(bridge, bridge, GetUiThreadRunner(), _translatedStringsResolver,
            GetDialogBroadcaster(), GetPresenterActionFactory());
    }

    private LoginViewBridge CreateLoginBridge()
    {
        // Holds the login flow's dependencies: the session switcher, login service, stored login
        // state, environments and installation choice.
        return new LoginViewBridge(_exceptionCatcher, _sessionStateSwitcher, _loginService, _loginStateMemory,
            _customerEnvironmentsProvider, _installationSelection, _failureMessageFactory, _translatedStringsResolver);
    }

    private LoginViewPresenter CreateLoginPresenter()
    {
        var bridge = CreateLoginBridge();
        // The error dispatcher here shows error messages as dialogs but routes
        // LoggedOutConsequence to a null handler, so a logged-out result triggers no log-out on
        // the login screen. Launch dispatchers elsewhere call OnLogOut instead.
        return new LoginViewPresenter(bridge, bridge, _loggingOutState, _languageService,
            new ErrorDispatcher(
                new ErrorMessageConsequenceHandler(_dialogBroadcaster),
                new NullConsequenceHandler<LoggedOutConsequence>()),
            GetUiThreadRunner(), GetPresenterActionFactory());
    }

    /// <summary>
    /// Each call builds a new SyncWorkItemHelper for the bridge.
    /// </summary>
    private ProfileViewBridge CreateProfileBridge() =>
        new(_applicationStateReader, _customerEnvironmentsProvider, CreateSyncWorkItemHelper());

    private ProfileViewPresenter CreateProfilePresenter() => new(
        CreateProfileBridge(),
        _logOutInvoker,
        GetUiThreadRunner(),
        _translatedStringsResolver,
        _customerEnvironmentsProvider,
        GetPresenterActionFactory(),
        _dialogBroadcaster);

    /// <summary>
    /// One bridge per organization id, carrying the login state and token state the environment
    /// view needs.
    /// </summary>
    private EnvironmentViewBridge CreateEnvironmentBridge(OrganizationId id) => new(
        id,
        _customerEnvironmentsProvider,
        _loginStateMemory,
        _sessionStateSwitcher,
        _tokenStateProvider,
        CreateSyncWorkItemHelper());

    /// <summary>
    /// Called only as the factory of _environmentViewPresenter, so there is at most one presenter
    /// per organization id while the proxy keeps it.
    /// </summary>
    private IEnvironmentViewPresenter CreateEnvironmentPresenter(OrganizationId id)
    {
        var bridge = CreateEnvironmentBridge(id);
        return new EnvironmentViewPresenter(
            bridge,
            bridge,
            _logOutInvoker,
            _translatedStringsResolver,
            _applicationLinkService,
            _dialogBroadcaster,
            GetUiThreadRunner(),
            GetPresenterActionFactory());
    }

    /// <summary>
    /// Uses the logo reader; the presenter built from it gets a separate LogoManager for downloads.
    /// </summary>
    private OrganizationViewBridge CreateOrganizationBridge() =>
        new(_customerEnvironmentsProvider, _loginStateMemory, _sessionStateSwitcher, _logoReader,
            _tokenStateProvider, CreateSyncWorkItemHelper());

    /// <summary>
    /// Not cached. GetOrganizationViewPresenter calls this directly, so every call returns a new
    /// presenter with a new bridge and logo manager.
    /// </summary>
    private OrganizationViewPresenter CreateOrganizationViewPresenter()
    {
        var bridge = CreateOrganizationBridge();
        return new OrganizationViewPresenter(
            bridge,
            bridge,
            CreateLogoManager(),
            _logOutInvoker,
            _translatedStringsResolver,
            _applicationLinkService,
            _dialogBroadcaster,
            _languageService,
            GetUiThreadRunner(),
            GetPresenterActionFactory());
    }

    /// <summary>
    /// Combines the queued execution service with the application state reader; a new helper is
    /// built for each bridge that needs one.
    /// </summary>
    private SyncWorkItemHelper CreateSyncWorkItemHelper() =>
        new(_queuedExecutionService, _applicationStateReader);

    /// <summary>
    /// Every service is resolved for the key argument, not the current key. Favorites, recent apps
    /// and inbox go straight to their proxies, while the job manager and application service go
    /// through getters that receive the key.
    /// </summary>
    private SearchViewBridge CreateSearchViewBridge(UniqueEnvironmentKey key)
    {
        return new SearchViewBridge(
            _applicationStateReader,
            _favoriteService.Get(key, CreateFavoriteService),
            GetJobManager(key),
            _recentAppService.Get(key, CreateRecentAppService),
            _inboxService.Get(key, CreateInboxService),
            _translatedStringsResolver,
            GetApplicationService(key),
            _diagnosticEnabledChecker);
    }

    private SearchViewPresenter CreateSearchViewPresenter()
    {
        // The key is read once, so the bridge lookup and the launcher both use the same
        // environment even if the provider changes during the call.
        var key = _environmentKeyProvider.GetCurrentEnvironmentKey();
        var bridge = _searchViewBridge.Get(key, CreateSearchViewBridge);
        // The shared bridge fills three parameters and also feeds a new SearchProvider.
        return new SearchViewPresenter(
            new SearchProvider(bridge),
            bridge,
            CreateApplicationLauncher(key),
            bridge,
            _executionStarterState,
            _translatedStringsResolver,
            GetUiThreadRunner(),
            _dialogBroadcaster,
            CreateLaunchErrorDispatcher(),
            GetPresenterActionFactory());
    }

    private SettingsViewBridge CreateSettingsBridge()
    {
        // Depends only on the script local storage provider, which is why the settings bridge
        // proxy's factory ignores its key.
        return new SettingsViewBridge(_flowScriptLocalStorageProvider);
    }

    private SettingsViewPresenter CreateSettingsViewPresenter()
    {
        // The bridge comes from the per-environment proxy; the settings objects come from the
        // public getters, which return fields.
        var key = _environmentKeyProvider.GetCurrentEnvironmentKey();
        return new SettingsViewPresenter(
            _settingsViewBridge.Get(key, _ => CreateSettingsBridge()),
            GetSettings(),
            GetSettingsStore(),
            GetSettingsKeyCollection(),
            _dialogBroadcaster,
            _translatedStringsResolver,
            _languageService,
            GetUiThreadRunner(),
            GetPresenterActionFactory());
    }

    /// <summary>
    /// A null key falls back to the current environment key. For example, GetRecentAppService()
    /// with current key K runs CreateRecentAppService(K) on the first call, building a
    /// RecentApplicationService over the settings store scoped to K.
    /// </summary>
    private IRecentApplicationService GetRecentAppService(UniqueEnvironmentKey? key = null) => _recentAppService.Get(
        key ?? _environmentKeyProvider.GetCurrentEnvironmentKey(),
        CreateRecentAppService);

    private IRecentApplicationService CreateRecentAppService(UniqueEnvironmentKey key) =>
        new RecentApplicationService(_settingsStore, key);

    /// <summary>
    /// Public, so code outside can obtain the application service for the current environment or
    /// for an explicit key through the same proxy.
    /// </summary>
    public IApplicationService GetApplicationService(UniqueEnvironmentKey? key = null) =>
        _applicationService.Get(key ?? _environmentKeyProvider.GetCurrentEnvironmentKey(),
            CreateApplicationService);

    /// <summary>
    /// Only the recent-app service is scoped to the key argument. The sequential and nav app
    /// services are built without it.
    /// </summary>
    private ApplicationService CreateApplicationService(UniqueEnvironmentKey key) =>
        new
        (
            CreateSequentialAppService(),
            CreateNavAppService(),
            GetRecentAppService(key),
            _failureMessageFactory
        );

    /// <summary>
    /// GetJobManager() is called without a key, so the job manager comes from the environment that
    /// is current at build time. The run state is wrapped with ToSome because the constructor takes
    /// a Maybe.
    /// </summary>
    private SequentialAppService CreateSequentialAppService() =>
        new
        (
            _applicationStateReader,
            _executionService,
            GetJobManager(),
            _executionRunState.ToSome(),
            _translatedStringsResolver,
            _engineRuntimeOptionsProvider
        );

    /// <summary>
    /// The callback force-clears _navAppExecutionViewPresenter, so NavAppService can discard every
    /// cached nav app presenter.
    /// </summary>
    private NavAppService CreateNavAppService() =>
        new(_translatedStringsResolver, _applicationStateReader, _reloadService,
            () => { _navAppExecutionViewPresenter.ForceClear(); });
    
    /// <summary>
    /// A new dispatcher on each call: error consequences become dialogs, and logged-out
    /// consequences show a dialog and invoke the log-out invoker's OnLogOut.
    /// </summary>
    private ErrorDispatcher CreateLaunchErrorDispatcher()
    {
        return new ErrorDispatcher(
            new ErrorMessageConsequenceHandler(_dialogBroadcaster),
            new LoggedOutConsequenceHandler(_dialogBroadcaster, _logOutInvoker.OnLogOut));
    }


    /// <summary>
    /// A null key passes through to GetApplicationService, which then uses the current environment
    /// key.
    /// </summary>
    private ApplicationLauncher CreateApplicationLauncher(UniqueEnvironmentKey? key = null) => new
    (
        GetApplicationService(key),
        CreateLaunchErrorDispatcher(),
        _failureMessageFactory
    );

    /// <summary>
    /// Favorites are stored in the settings store under the given environment key.
    /// </summary>
    private IFavoriteService CreateFavoriteService(UniqueEnvironmentKey key) =>
        new FavoriteService(_settingsStore, key);

    /// <summary>
    /// Built through GetInboxTaskGenerator's proxy, whose factory ignores the key.
    /// </summary>
    private InboxTaskGenerator CreateInboxTaskGenerator() =>
        new(
            _backgroundTaskRunner,
            _executionService,
            _cancellationStateQuerist);

    private IInboxTaskGenerator GetInboxTaskGenerator(UniqueEnvironmentKey key) =>
        _inboxTaskGenerator.Get(key, _ => CreateInboxTaskGenerator());

    /// <summary>
    /// The inbox storage fills two parameters. The preload service is resolved for the same key as
    /// the inbox service.
    /// </summary>
    private InboxService CreateInboxService(UniqueEnvironmentKey key) => new
    (
        GetInboxTaskGenerator(key),
        _inboxStorage,
        _inboxStorage,
        _timeProvider,
        _reloadService,
        GetPreloadService(key),
        _backgroundTaskRunner
    );

    private IInboxService GetInboxService(UniqueEnvironmentKey key) =>
        _inboxService.Get(
            _environmentKeyProvider.GetCurrentEnvironmentKey(),
            _ => CreateInboxService(key));

    /// <summary>
    /// The job manager is passed in by the caller; favorites, inbox and application service are
    /// resolved here for envKey.
    /// </summary>
    private ApplicationPackageContentBridge CreateApplicationPackageContentBridge(
        UniqueEnvironmentKey envKey,
        ApplicationPackageId applicationPackageId,
        IJobManager jobManager) => new
    (
        applicationPackageId,
        _applicationStateReader,
        jobManager,
        GetFavoriteService(envKey),
        _reloadService,
        GetInboxService(envKey),
        GetApplicationService(envKey),
        _diagnosticEnabledChecker,
        _failureMessageFactory
    );

    /// <summary>
    /// The presenter keeps the environment that was current when it was built. Because the proxy is
    /// keyed by package id, reuse depends on SessionStateChanged clearing it when the session
    /// changes.
    /// </summary>
    private IApplicationPackageContentPresenter CreateApplicationPackageContentPresenter(ApplicationPackageId id)
    {
        var key = _environmentKeyProvider.GetCurrentEnvironmentKey();
        var jobManager = _jobManager.Get(key, key => GetJobManager(key));
        var bridge = CreateApplicationPackageContentBridge(key, id, jobManager);
        return new ApplicationPackageContentPresenter(
            bridge,
            bridge,
            CreateApplicationLauncher(key),
            _translatedStringsResolver,
            _executionStarterState,
            CreateLaunchErrorDispatcher(),
            _dialogBroadcaster,
            GetUiThreadRunner(),
            GetPresenterActionFactory());
    }

    /// <summary>
    /// Requires a client container, since GetCurrentClientStateContainerOrFail throws otherwise.
    /// Layout uses the default flex engine with the platform's component measurer.
    /// </summary>
    private NavAppExecutionViewBridge CreateNavAppExecutionViewBridge(NavAppExecutionStartParameters startParameters) => new(
        startParameters,
        new NavAppExecutionFactory(_appSupplier, GetCurrentClientStateContainerOrFail()),
        new NavAppLayoutEvaluator(FlexLayoutEngine.Default, _navAppComponentMeasurer));
    
    private NavAppExecutionViewPresenter CreateNavAppExecutionViewPresenter(NavAppExecutionStartParameters startParameters)
    {
        // The bridge fills two parameters, and the UI thread runner is passed first in this
        // constructor.
        var bridge = CreateNavAppExecutionViewBridge(startParameters);
        return new NavAppExecutionViewPresenter(
            GetUiThreadRunner(),
            bridge, 
            bridge, 
            _dialogBroadcaster,
            _translatedStringsResolver,
            GetPresenterActionFactory());
    }

    private HomeViewBridge CreateHomeBridge()
    {
        // The key is read once for the keyed getters. GetFavoriteService, GetDependencyDownloader
        // and GetPreloadExpirationCheckScheduler are called without it, so they read the current
        // key again.
        var key = _environmentKeyProvider.GetCurrentEnvironmentKey();
        return new HomeViewBridge(
            _exceptionCatcher,
            _applicationStateReader,
            _reloadService,
            GetJobManager(key),
            GetFavoriteService(),
            GetApplicationService(key),
            _logoReader,
            _cancellationStateQuerist,
            GetDependencyDownloader(),
            GetPreloadExpirationCheckScheduler(),
            GetInboxService(key),
            _diagnosticEnabledChecker,
            _failureMessageFactory);
    }

    private HomeViewPresenter CreateHomePresenter()
    {
        var key = _environmentKeyProvider.GetCurrentEnvironmentKey();
        // Reuses the stored home bridge for this key; GetHomeBridge reads the same proxy entry, so
        // outside callers and the presenter share one bridge.
        var bridge = _homeViewBridge.Get(key, _ => CreateHomeBridge());
        return new HomeViewPresenter(
            bridge,
            bridge,
            CreateApplicationLauncher(key),
            _settings,
            _translatedStringsResolver,
            _onlineStatusProvider,
            _loggingOutState,
            _executionStarterState,
            CreateLogoManager(),
            _applicationLinkService,
            _dialogBroadcaster,
            CreateLaunchErrorDispatcher(),
            GetUiThreadRunner(),
            GetPresenterActionFactory());
    }

    /// <summary>
    /// A new logo manager per call, all sharing the one load manager and logo downloader.
    /// </summary>
    private LogoManager CreateLogoManager() =>
        new(_loadManager, _logoDownloader, _cancellationStateQuerist);

    private InboxViewPresenter CreateInboxViewPresenter(
        InboxTransition transition)
    {
        // The inbox service comes from the proxy under the current key, but the InboxBridge itself
        // is new for each presenter, because _inboxViewPresenter caches by transition.
        var key = _environmentKeyProvider.GetCurrentEnvironmentKey();
        var bridge = new InboxBridge(
            transition,
            _inboxService.Get(key, _ => CreateInboxService(key)),
            _applicationStateReader,
            GetPreloadService());

        return new InboxViewPresenter(
            _executionStarterState,
            bridge,
            bridge,
            CreateApplicationLauncher(key),
            _translatedStringsResolver,
            new SettingsInboxStateMemory(_settingsStore, _exceptionCaughtLogger),
            _dialogBroadcaster,
            _diagnosticConnectionHandler,
            _executionRunState,
            GetUiThreadRunner(),
            _bannerSupports,
            _timeProvider,
            GetPresenterActionFactory());
    }

    /// <summary>
    /// Every service comes from its per-environment getter under the current key, so the bridge
    /// sees the same job manager, preload service and sync work manager as the other views of that
    /// environment.
    /// </summary>
    private HomeNavControllerBridge CreateHomeNavBridge() => new(
        _applicationStateReader,
        _exceptionCatcher,
        GetJobManager(),
        _environmentSelection,
        GetPreloadService(),
        _preloadApplicationChangedPublisher,
        GetSyncWorkManager(),
        GetPreloadExpirationCheckScheduler(),
        _backgroundTaskRunner);

    /// <summary>
    /// Receives the profile proxy's ForceClear, the only place that clears cached profile
    /// presenters.
    /// </summary>
    private HomeNavControllerPresenter CreateHomeNavPresenter() => new(
        CreateHomeNavBridge(),
        CreateApplicationLauncher(),
        _executionStarterState,
        _deepLinkService,
        _externalStateService,
        _profileViewPresenter.ForceClear,
        GetUiThreadRunner(),
        _translatedStringsResolver,
        _dialogBroadcaster,
        GetPresenterActionFactory());

    /// <summary>
    /// Error and checkpoint feedback both combine sound with settings; each call returns a new
    /// instance.
    /// </summary>
    private SoundAndVibrationErrorFeedbackService CreateErrorFeedbackService() =>
        new(_soundService, _settings);

    private ToastFeedbackService CreateCheckpointFeedbackService() =>
        new(_soundService, _settings);

    /// <summary>
    /// Builds one execution presenter and the control presenter factory it depends on. Controls
    /// that open fullscreen views or subworkflows report through callbacks that store a presenter
    /// in a proxy and then publish an id on a receiver that the execution presenter listens to.
    /// </summary>
    private ExecutionViewPresenter CreateExecutionPresenter(ExecutionStartInfo startInfo)
    {
        // Eight receivers, one per kind of request the controls can raise. The same receiver
        // object is published by a callback and also passed to the ExecutionViewPresenter
        // constructor.
        var gridShowAllReceiver = new Receiver<GridInstanceId>();
        var gridOpenRowReceiver = new Receiver<GridInstanceId, GridRowId>();
        var listSelectionOpenReceiver = new Receiver<ListSelectionInstanceId>();
        var openSignatureReceiver = new Receiver<SignatureInstanceId>();
        var openSubworkflowReceiver = new Receiver<ExecutionId>();
        var openErrandListReceiver = new Receiver<Guid>();
        var openCameraAnnotationReceiver = new Receiver<CameraInstanceId>();
        var openGalleryAnnotationReceiver = new Receiver<Guid, FileExtensionType>();
        // Needs a job container, or ProgrammerSanityException is thrown, and it looks up the job
        // stored under the start info's execution id.
        var job = GetCurrentJobStateContainerOrFail().GetMemoryState().Jobs[startInfo.ExecutionId];

        // One error feedback instance is shared by the ExecutionBridge and the
        // ExecutionViewPresenter.
        var errorFeedbackService = CreateErrorFeedbackService();
        // Built the same way as CreateLaunchErrorDispatcher's result, and shared by the control
        // presenter factory and the execution presenter.
        var errorDispatcher = new ErrorDispatcher(
            new ErrorMessageConsequenceHandler(_dialogBroadcaster),
            new LoggedOutConsequenceHandler(_dialogBroadcaster, _logOutInvoker.OnLogOut));
        var controlPresenterFactory = CreateControlPresenterFactory(
            errorDispatcher,
            gridsShowAllAction: (gridInstanceId, gridPresenter, gridQuerist) =>
            {
                // Store first, then publish, so that the view reacting to the id can already fetch
                // the container through GetFullscreenGridContainer or
                // GetGridFullscreenViewPresenter.
                _gridPresenter.Put(gridInstanceId, new GridContainer(gridPresenter, gridQuerist));
                gridShowAllReceiver.Publish(gridInstanceId);
            },
            gridOpenRowAction: (gridInstanceId, gridRowId, detailPresenter) =>
            {
                // The detail presenter is stored under the row id alone, while the receiver gets
                // both the grid and row ids.
                _gridDetailPresenter.Put(gridRowId, detailPresenter);
                gridOpenRowReceiver.Publish(gridInstanceId, gridRowId);
            },
            listShowAction: (listInstanceId, listPresenter) =>
            {
                // After this Put, GetListPresenter and GetFullscreenListSelectionPresenter both
                // resolve the id.
                _listFullscreenPresenter.Put(listInstanceId, listPresenter);
                listSelectionOpenReceiver.Publish(listInstanceId);
            },
            signatureShowAction: (signatureInstanceId, signaturePresenter) =>
            {
                // After this Put, GetSignaturePresenter resolves the published id.
                _signatureFullscreenPresenter.Put(signatureInstanceId, signaturePresenter);
                openSignatureReceiver.Publish(signatureInstanceId);
            },
            cameraAnnotationShowAction: (cameraInstanceId, cameraQuerist, cameraMutator, listener) =>
            {
                // The camera's querist and mutator are wrapped in one bridge that fills both
                // presenter parameters. The listener is passed as Some so the annotation presenter
                // can report completion.
                var bridge = new AnnotationCameraBridge(cameraQuerist, cameraMutator);
                _cameraAnnotationPresenter.Put(cameraInstanceId, new AnnotationPresenter(
                    bridge,
                    bridge,
                    listener.ToSome(),
                    GetUiThreadRunner(),
                    GetPresenterActionFactory()));
                openCameraAnnotationReceiver.Publish(cameraInstanceId);
            },
            galleryAnnotationShowAction: (galleryInstanceId, galleryQuerist, galleryMutator, extensionType) =>
            {
                // Same pattern as the camera case, but with no completion listener. The file
                // extension type goes out with the published id instead.
                var bridge = new AnnotationFileGalleryFileBridge(galleryQuerist, galleryMutator);
                _galleryAnnotationPresenter.Put(galleryInstanceId, new AnnotationPresenter(
                    bridge,
                    bridge,
                    new None<IAnnotationCompleteListener>(),
                    GetUiThreadRunner(),
                    GetPresenterActionFactory()));
                
                openGalleryAnnotationReceiver.Publish(galleryInstanceId, extensionType);
            },
            openSubworkflowAction: openSubworkflowReceiver.Publish,
            showErrandListAction: (errandListId, errandListPresenter) =>
            {
                // Indexer assignment replaces any presenter already stored under the same id
                // instead of throwing.
                _errandListPresenters[errandListId] = errandListPresenter; 
                openErrandListReceiver.Publish(errandListId);
            });

        // Gets the execution presenter proxy's Clear, so the bridge can drop the cached presenter.
        // Job manager and client container come from the current environment.
        var bridge = new ExecutionBridge(
            job,
            controlPresenterFactory,
            _gridViewModeProvider,
            _exceptionCatcher,
            _executionViewPresenter.Clear,
            startInfo,
            _bleIntention,
            errorFeedbackService,
            _triggerContainer,
            _executionStarterState,
            GetCurrentClientStateContainerOrFail(),
            _autoFocusControlHandler,
            _scannerIntention,
            _executionRunState,
            _timeProvider,
            _linkProvider,
            GetJobManager(),
            GetUiThreadRunner(),
            GetPresenterActionFactory());

        // With no diagnostic panel support the presenter gets None. Otherwise a factory bound to
        // this job, using the client container for two of its parameters, is wrapped as Some.
        var diagnosticPanelFactory = _supportsDiagnosticPanel switch
        {
            false => new None<DiagnosticPanelFactory>(),
            true => new DiagnosticPanelFactory(
                job,
                _translatedStringsResolver,
                GetCurrentClientStateContainerOrFail(),
                GetCurrentClientStateContainerOrFail(),
                _settingsStore,
                _settingsKeyCollection,
                GetUiThreadRunner(),
                GetPresenterActionFactory())
                .ToSome()
        };

        return new ExecutionViewPresenter(
            bridge,
            bridge,
            errorDispatcher,
            diagnosticPanelFactory,
            GetUiThreadRunner(),
            _translatedStringsResolver,
            gridShowAllReceiver,
            gridOpenRowReceiver,
            listSelectionOpenReceiver,
            openSignatureReceiver,
            openCameraAnnotationReceiver,
            openGalleryAnnotationReceiver,
            openSubworkflowReceiver,
            openErrandListReceiver,
            _pinnedStepMemories.GetOrAdd(job.RootJobId(), () => new PinnedStepMemory()),
            CreateCheckpointFeedbackService(),
            errorFeedbackService,
            _externalHandlingService,
            _deepLinkService,
            _settings,
            _bluetoothConnectionService,
            _requestReloadState,
            _dialogBroadcaster,
            _controlPresenterModes,
            _executionRunState,
            _diagnosticConnectionHandler,
            _breakpointService,
            _scannerIntention,
            _cameraScannerService,
            _portalNavigationHandler,
            _wedgeScannerListener,
            GetPresenterActionFactory(),
            _backgroundTaskRunner);
    }

    /// <summary>
    /// Each call creates a new factory with a new error feedback service. The eight actions decide
    /// what happens when a control asks to open a fullscreen or secondary view.
    /// </summary>
    private ControlPresenterFactory CreateControlPresenterFactory(
        IErrorDispatcher errorDispatcher,
        Action<GridInstanceId, IGridTablePresenter, IGridTableQuerist> gridsShowAllAction,
        Action<GridInstanceId, GridRowId, IGridDetailPresenter> gridOpenRowAction,
        Action<ListSelectionInstanceId, IListSelectionListPresenter> listShowAction,
        Action<SignatureInstanceId, ISignatureFullscreenPresenter> signatureShowAction,
        Action<CameraInstanceId, ICameraQuerist, ICameraMutator, IAnnotationCompleteListener> cameraAnnotationShowAction,
        Action<Guid, IFileGalleryFileQuerist, IFileGalleryFileMutator, FileExtensionType> galleryAnnotationShowAction,
        Action<ExecutionId> openSubworkflowAction,
        Action<Guid, ISubTaskErrandListPresenter> showErrandListAction) => new
    (
        _controlPresenterModes,
        _annotationSupports,
        _translatedStringsResolver,
        _cameraScannerService,
        _cameraService,
        _fileProviderService,
        _filePicker,
        _filePreviewHandler,
        _fileResizer,
        _fileReader,
        _gpsService,
        _linkHandlingService,
        _externalHandlingService,
        _settings,
        gridsShowAllAction,
        gridOpenRowAction,
        listShowAction,
        signatureShowAction,
        cameraAnnotationShowAction,
        galleryAnnotationShowAction,
        openSubworkflowAction,
        showErrandListAction,
        CreateErrorFeedbackService(),
        errorDispatcher,
        _dialogBroadcaster,
        GetUiThreadRunner(),
        GetPresenterActionFactory()
    );


    /// <summary>
    /// The scheduler depends on the current environment's preload service, so requesting it may
    /// build the preload service and its processer first.
    /// </summary>
    private IPreloadExpirationCheckScheduler GetPreloadExpirationCheckScheduler() => _preloadExpirationCheckScheduler
        .Get(_environmentKeyProvider.GetCurrentEnvironmentKey(), _ => CreatePreloadExpirationCheckScheduler());

    /// <summary>
    /// Combines the cancellation state, clock and background runner with the preload service.
    /// </summary>
    private PreloadExpirationCheckScheduler CreatePreloadExpirationCheckScheduler() => new(
        _cancellationStateQuerist,
        _timeProvider,
        GetPreloadService(),
        _backgroundTaskRunner);


    /// <summary>
    /// The factory ignores the key; the manager only wraps the queued execution service.
    /// </summary>
    private ISyncWorkManager GetSyncWorkManager() => _syncWorkManager
        .Get(_environmentKeyProvider.GetCurrentEnvironmentKey(), _ => CreateSyncWorkManager());

    private SyncWorkManager CreateSyncWorkManager()
        => new(_queuedExecutionService);

    private IOfflineDependencyDownloader GetDependencyDownloader()
        => _offlineDependencyDownloader.Get(_environmentKeyProvider.GetCurrentEnvironmentKey(),
            _ => CreateDependencyDownloader());

    /// <summary>
    /// Needs both the client and job containers and throws ProgrammerSanityException when either is
    /// missing.
    /// </summary>
    private OfflineDependencyDownloader CreateDependencyDownloader()
        => new(
            GetCurrentClientStateContainerOrFail(),
            _reloadService,
            _libraryItemDownloadService,
            _preloadConfigurationService,
            _queuedExecutionStorageManager,
            _preloadProcessStatusManager,
            GetCurrentJobStateContainerOrFail(),
            _preloadStorageProvider,
            _preloadApplicationChangedPublisher);

    /// <summary>
    /// The preload processer is only requested from CreatePreloadStateProvider, so it is built when
    /// the first preload service for an environment is built.
    /// </summary>
    private IPreloadProcesser GetPreloadProcessService()
        => _preloadProcesser
            .Get(_environmentKeyProvider.GetCurrentEnvironmentKey(),
                _ => CreatePreloadProcesser());

    /// <summary>
    /// Uses the current job container and the preload storage provider itself, not only its state
    /// storage.
    /// </summary>
    private PreloadProcesser CreatePreloadProcesser()
        => new(
            _preloadProcessStatusManager,
            _preloadApplicationChangedPublisher,
            _appSupplier,
            _preloadStorageProvider,
            _treasureDownloadService,
            _executionService,
            _queuedExecutionStorageManager,
            GetCurrentJobStateContainerOrFail(),
            _timeProvider);

    /// <summary>
    /// A null key falls back to the current key. The factory ignores the key it receives and builds
    /// from the current containers.
    /// </summary>
    private IPreloadService GetPreloadService(UniqueEnvironmentKey? key = null)
        => _preloadService.Get(key ?? _environmentKeyProvider.GetCurrentEnvironmentKey(),
            _ =>
                CreatePreloadStateProvider());

    /// <summary>
    /// Despite its name, builds the PreloadService. It resolves the preload processer for the
    /// current key through GetPreloadProcessService.
    /// </summary>
    private PreloadService CreatePreloadStateProvider() =>
        new
        (
            _preloadConfigurationService,
            _preloadProcessStatusManager,
            GetCurrentClientStateContainerOrFail(),
            _preloadStorageProvider.GetPreloadStateStorage(),
            _preloadExpirationChecker,
            GetPreloadProcessService(),
            _cancellationStateQuerist
        );

    /// <summary>
    /// A null key falls back to the current key; the factory ignores the key and uses the current
    /// job container.
    /// </summary>
    private IJobManager GetJobManager(UniqueEnvironmentKey? key = null)
        => _jobManager.Get(key ?? _environmentKeyProvider.GetCurrentEnvironmentKey(),
            _ =>
                CreateJobManager());

    /// <summary>
    /// The inbox storage fills two parameters, next to the execution and queued-execution services.
    /// </summary>
    private JobManager CreateJobManager()
        => new
        (
            GetCurrentJobStateContainerOrFail(),
            _executionService,
            _queuedExecutionStorageManager,
            _queuedExecutionScheduler,
            _inboxStorage,
            _inboxStorage
        );

    /// <summary>
    /// The current client container fills both parameters of the script cache.
    /// </summary>
    private ScriptCache CreateScriptCache() => new(GetCurrentClientStateContainerOrFail(), GetCurrentClientStateContainerOrFail());

    /// <summary>
    /// The launcher is built without a key, so it uses the current environment's application
    /// service.
    /// </summary>
    private ScriptBridge CreateScriptBridge(AppId id, AppContentKey contentKey, ApplicationPackageId packageId, Dictionary<AppId, AppVersion> componentVersions) => new
    (
        id,
        contentKey,
        packageId,
        componentVersions,
        _appSupplier,
        _applicationStateReader,
        CreateScriptCache(),
        CreateApplicationLauncher()
    );

    /// <summary>
    /// Not cached: GetScriptPresenter builds a new bridge, script cache and presenter on each call.
    /// </summary>
    private ScriptPresenter CreateScriptPresenter(AppId id, AppContentKey contentKey, ApplicationPackageId packageId, Dictionary<AppId, AppVersion> componentVersions)
    {
        var bridge = CreateScriptBridge(id, contentKey, packageId, componentVersions);
        return new ScriptPresenter(
            bridge,
            bridge,
            GetUiThreadRunner(),
            _diagnosticConnectionHandler,
            _executionStarterState,
            _executionRunState,
            GetPresenterActionFactory());
    }

    /// <summary>
    /// Requires a session reader and throws ProgrammerSanityException when there is no session.
    /// </summary>
    private DiagnosticConnectionBridge CreateDiagnosticConnectionBridge() => new(
        _applicationStateReader.GetSessionStateReader().Otherwise(
            () => throw new ProgrammerSanityException("No session found.")),
        _applicationStateReader,
        _customerEnvironmentsProvider,
        _reloadService,
        _translatedStringsResolver,
        _diagnosticSessionDataFetcher,
        _linkProvider);

    private DiagnosticConnectionPresenter CreateDiagnosticConnectionPresenter()
    {
        var bridge = CreateDiagnosticConnectionBridge();
        // Breakpoints and diagnostic settings are shared with execution presenters through the
        // same breakpoint service and settings store.
        return new DiagnosticConnectionPresenter(
            _diagnosticConnectionHandler,
            CreateApplicationLauncher(),
            bridge,
            _executionStarterState,
            _translatedStringsResolver,
            _dialogBroadcaster,
            GetUiThreadRunner(),
            _breakpointService,
            _settingsStore,
            _settingsKeyCollection,
            GetPresenterActionFactory());
    }


    /// <summary>
    /// Cached per grid instance. The first call needs a container stored earlier by the grid
    /// show-all callback.
    /// </summary>
    public IGridFullscreenViewPresenter
        GetGridFullscreenViewPresenter(GridInstanceId gridInstanceId) =>
        _gridFullscreenViewPresenter.Get(gridInstanceId, _ => CreateGridFullscreenViewPresenter(gridInstanceId));

    /// <summary>
    /// GetFullscreenGridContainer throws when no grid container was stored for this id.
    /// </summary>
    private GridFullscreenViewPresenter CreateGridFullscreenViewPresenter(
        GridInstanceId gridInstanceId) => new
    (
        GetFullscreenGridContainer(gridInstanceId),
        GetUiThreadRunner(),
        GetPresenterActionFactory()
    );

    /// <summary>
    /// Picked devices are delivered to the BLE intention's DevicePicked. Only the service id
    /// reaches the presenter; the characteristic id only takes part in the proxy key.
    /// </summary>
    private BleDevicePickerPresenter CreateBleDevicePickerPresenter((ServiceId serviceId, CharacteristicId characteristicId) pair) => new
    (
        _bluetoothScanningService,
        _dialogBroadcaster,
        _bleIntention.DevicePicked,
        pair.serviceId,
        GetUiThreadRunner(),
        _translatedStringsResolver,
        GetPresenterActionFactory());

    /// <summary>
    /// A null key falls back to the current key, and CreateFavoriteService gets the resolved key.
    /// </summary>
    private IFavoriteService GetFavoriteService(UniqueEnvironmentKey? key = null) => _favoriteService.Get(
        key ?? _environmentKeyProvider.GetCurrentEnvironmentKey(),
        CreateFavoriteService);

    /// <summary>
    /// Used by factories that must not run without a client container; an absent container surfaces
    /// as ProgrammerSanityException.
    /// </summary>
    private IClientStateContainer GetCurrentClientStateContainerOrFail() => _applicationStateReader
        .GetClientContainer()
        .Otherwise(() => throw new ProgrammerSanityException("No container found."));

    /// <summary>
    /// Same as the client container check, but for the job container that job managers, preload
    /// processers and execution presenters need.
    /// </summary>
    private IJobStateContainer GetCurrentJobStateContainerOrFail() => _applicationStateReader
        .GetJobContainer()
        .Otherwise(() => throw new ProgrammerSanityException("No container found."));

    public EnvironmentSelection GetEnvironmentSelector()
    {
        return _environmentSelection;
    }

    public ISettings GetSettings() => _settings;

    public ISettingsStore GetSettingsStore() => _settingsStore;

    public ISettingsKeyCollection GetSettingsKeyCollection() => _settingsKeyCollection;

    public ITranslatedStringsResolver GetTranslatedStringsResolver() => _translatedStringsResolver;

    public TimeProvider GetTimeProvider() => _timeProvider;

    /// <summary>
    /// True when the application state holds client state, false when it holds none.
    /// </summary>
    public bool HasSession() => _applicationStateReader.MatchClientState(
        () => false,
        _ => true);

    public ISoundService GetSoundService() => _soundService;
    public IMaybe<ISessionStateReader> GetSessionStateReader() => _applicationStateReader.GetSessionStateReader();
    public IMaybe<ISessionStateWriter> GetSessionStateWriter() => _applicationStateReader.GetSessionStateWriter();

    public ISessionStateSwitcher GetApplicationStateSwitcher() => _sessionStateSwitcher;

    public IDialogViewer GetDialogBroadcaster() => _dialogBroadcaster;
    public IApplicationStateReader GetAppStateReader() => _applicationStateReader;

    /// <summary>
    /// Empties the errand list dictionary; nothing else in this class does so.
    /// </summary>
    public void ClearErrandListPresenters()
        => _errandListPresenters.Clear();
    
    /// <summary>
    /// Public counterpart of GetCurrentClientStateContainerOrFail with its own exception message.
    /// </summary>
    public IClientStateContainer GetClientStateContainer()
        => _applicationStateReader.GetClientContainer()
            .Otherwise(() => throw new ProgrammerSanityException("The client container is missing.."));
    
    public TStorage GetStorageResolver() => _storageResolver;
    public IDeepLinkService GetDeepLinkService() => _deepLinkService;
    public IFilePicker GetFilePicker() => _filePicker;
    public IGpsService GetGpsService() => _gpsService;
    public IExternalHandlingService GetExternalHandlingService() => _externalHandlingService;
    public IExternalScanner GetExternalScanner() => _externalScanner;
    public IWedgeScannerListener GetWedgeScannerListener() => _wedgeScannerListener;
    public ILoggingOutState GetLoggingOutState() => _loggingOutState;
    /// <summary>
    /// Returns a new feedback service on each call rather than a shared one.
    /// </summary>
    public IFeedbackService GetErrorFeedbackService() => CreateErrorFeedbackService();
    public IExternalStateService GetExternalStateService() => _externalStateService;
    public BleIntention GetBleIntention() => _bleIntention;
    public ILanguageService GetLanguageService() => _languageService;
    public IToastViewer GetToastViewer() => _toastViewer;
    public IInstallationSelection GetInstallationSelection() => _installationSelection;
    /// <summary>
    /// Must be called before GetExecutionPresenter, which uses this value as its proxy key and
    /// throws when none is set.
    /// </summary>
    public void SetExecutionStartInfo(ExecutionStartInfo executionStartInfo) =>
        _startedExecutionState.Set(executionStartInfo.ToSome());

    /// <summary>
    /// Writes the run mode into the run state object that the execution bridges and presenters
    /// share.
    /// </summary>
    public void SetExecutionRunMode(RunMode runMode) => _executionRunState.RunMode = runMode;

    /// <summary>
    /// Removing an id that is not present leaves the dictionary unchanged.
    /// </summary>
    public void RemoveErrandListPresenter(Guid errandListId)
        => _errandListPresenters.Remove(errandListId);
    
    public ILinkWriter GetLinkWriter() => _linkWriter;

    /// <summary>
    /// Returns a factory whose open and show actions all do nothing, so controls built from it
    /// never raise fullscreen, annotation, subworkflow or errand list requests.
    /// </summary>
    public IControlPresenterFactory GetControlPresenterFactory()
    {
        var errorDispatcher = new ErrorDispatcher(
            new ErrorMessageConsequenceHandler(_dialogBroadcaster),
            new LoggedOutConsequenceHandler(_dialogBroadcaster, _logOutInvoker.OnLogOut));
        return CreateControlPresenterFactory(
            errorDispatcher,
            gridsShowAllAction: (_, _, _) => { },
            gridOpenRowAction: (_, _, _) => { },
            listShowAction: (_, _) => { },
            signatureShowAction: (_, _) => { },
            cameraAnnotationShowAction: (_, _, _, _) => { },
            galleryAnnotationShowAction: (_, _, _, _) => { },
            openSubworkflowAction: _ => { },
            showErrandListAction: (_, _) => { });
    }
    
    /// <summary>
    /// Shares the bridge stored for the current key with the home presenter; when none is stored, a
    /// new one is built and kept.
    /// </summary>
    public HomeViewBridge GetHomeBridge() =>
        _homeViewBridge.Get(_environmentKeyProvider.GetCurrentEnvironmentKey(), _ => CreateHomeBridge());

    public IMaybe<ISubTaskErrandListPresenter> GetErrandListPresenter(Guid errandListId)
    {
        // A missing id gives None rather than throwing, unlike the other per-instance getters
        // below.
        if (!_errandListPresenters.TryGetValue(errandListId, out var errandListPresenter))
            return new None<ISubTaskErrandListPresenter>();

        return errandListPresenter.ToMaybe();
    }

    /// <summary>
    /// Throws ProgrammerSanityException when the gallery annotation callback has not stored a
    /// presenter for this id; otherwise wraps it as Some, so this getter never returns None.
    /// </summary>
    public IMaybe<IAnnotationPresenter> GetGalleryAnnotationPresenter(Guid instanceId)
        => _galleryAnnotationPresenter
            .Get(
                instanceId,
                _ => throw new ProgrammerSanityException("The annotation bridge has not been added."))
            .ToSome();

    /// <summary>
    /// Same rule for camera annotations: a missing id throws rather than giving None.
    /// </summary>
    public IMaybe<IAnnotationPresenter> GetCameraAnnotationPresenter(CameraInstanceId instanceId)
        => _cameraAnnotationPresenter
            .Get(
                instanceId,
                _ => throw new ProgrammerSanityException("The annotation bridge has not been added."))
            .ToSome();

    /// <summary>
    /// Throws when the list show callback has not stored a presenter for this id.
    /// </summary>
    public IMaybe<IListSelectionListPresenter> GetListPresenter(ListSelectionInstanceId instanceId) =>
        _listFullscreenPresenter.Get(
                instanceId,
                _ => throw new ProgrammerSanityException("List presenter has not been added."))
            .ToSome();

    /// <summary>
    /// Throws when the signature show callback has not stored a presenter for this id.
    /// </summary>
    public IMaybe<ISignatureFullscreenPresenter> GetSignaturePresenter(SignatureInstanceId instanceId) =>
        _signatureFullscreenPresenter.Get(
                instanceId,
                _ => throw new ProgrammerSanityException("Signature presenter has not been added."))
            .ToSome();

    /// <summary>
    /// Looks up by row id alone, matching how the open-row callback stores the detail presenter.
    /// </summary>
    public IMaybe<IGridDetailPresenter> GetGridDetailPresenter(GridRowId gridRowId) => _gridDetailPresenter
        .Get(gridRowId,
            _ => throw new ProgrammerSanityException("The grid details presenter has not been added."))
        .ToSome();
    
    /// <summary>
    /// Throws ProgrammerSanityException when SetExecutionStartInfo has not been called. Otherwise
    /// the stored start info is the key, and CreateExecutionPresenter receives it when no presenter
    /// is cached.
    /// </summary>
    public IExecutionViewPresenter GetExecutionPresenter() => _executionViewPresenter
        .Get(
            _startedExecutionState
                .Get()
                .Select(e => e)
                .Otherwise(() => throw new ProgrammerSanityException("No execution start information has been set.")),
            CreateExecutionPresenter);

    /// <summary>
    /// Uses the lookup overload without a factory, so a missing container throws instead of being
    /// built.
    /// </summary>
    public GridContainer GetFullscreenGridContainer(GridInstanceId gridInstanceId) => _gridPresenter
        .Get(gridInstanceId)
        .Select(c => c)
        .Otherwise(() => throw new ProgrammerSanityException($"Missing grid container"));

    /// <summary>
    /// Reads the same proxy as GetListPresenter but returns the presenter directly, throwing when
    /// it is missing.
    /// </summary>
    public IListSelectionListPresenter GetFullscreenListSelectionPresenter(ListSelectionInstanceId instanceId) =>
        _listFullscreenPresenter
            .Get(instanceId)
            .Select(c => c)
            .Otherwise(() => throw new ProgrammerSanityException("Missing list selection presenter"));

    /// <summary>
    /// Not cached: each call builds a new script presenter.
    /// </summary>
    public IScriptPresenter GetScriptPresenter(AppId id, AppContentKey contentKey, ApplicationPackageId packageId, Dictionary<AppId, AppVersion> componentVersions)
        => CreateScriptPresenter(id, contentKey, packageId, componentVersions);

    public IUIThreadRunner GetUiThreadRunner() => _uiThreadRunner;
    public IExceptionCaughtLogger GetExceptionCaughtLogger() => _exceptionCaughtLogger;

    /// <summary>
    /// Cached per environment; on first use this builds the home bridge and, through it, the job
    /// manager, application service, preload chain and inbox service for the current key.
    /// </summary>
    public IHomeViewPresenter GetHomeViewPresenter() => _homeViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ =>
            CreateHomePresenter());

    /// <summary>
    /// One presenter per transition value; the factory gets the transition passed in, not the proxy
    /// key.
    /// </summary>
    public IInboxViewPresenter GetInboxPresenter(InboxTransition transition) => _inboxViewPresenter
        .Get(transition, _ => CreateInboxViewPresenter(transition));

    public IDiagnosticConnectionPresenter GetDiagnosticConnectionPresenter() => _diagnosticPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ =>
            CreateDiagnosticConnectionPresenter());

    public ISearchViewPresenter GetSearchPresenter() => _searchViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ =>
            CreateSearchViewPresenter());

    /// <summary>
    /// Built on first call and then returned unchanged, with no dependency on the environment key.
    /// </summary>
    public ILoginViewPresenter GetLoginViewPresenter() => _loginViewPresenter ??= CreateLoginPresenter();

    public IMyDataViewPresenter GetMyDataViewPresenter() => _myDataViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ =>
            CreateMyDataViewPresenter());

    public ILocalDataViewPresenter GetLocalDataViewPresenter() => _localDataViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ =>
            CreateLocalDataViewPresenter());

    /// <summary>
    /// The AppId is both proxy key and factory argument.
    /// </summary>
    public ILocalDataContentViewPresenter GetLocalDataContentViewPresenter(AppId appId) => _localDataContentViewPresenter
        .Get(appId, CreateLocalDataContentViewPresenter);

    public ISyncWorkViewPresenter GetSyncWorkViewPresenter() => _syncWorkViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ =>
            CreateSyncWorkViewPresenter());

    /// <summary>
    /// The ExecutionId is both proxy key and factory argument.
    /// </summary>
    public ISyncWorkContentViewPresenter GetSyncWorkContentViewPresenter(ExecutionId executionId) =>
        _syncWorkContentViewPresenter.Get(executionId, CreateSyncWorkContentViewPresenter);
    
    public IThemeManager GetThemeManager() => _themeManager;
    /// <summary>
    /// Returns a new presenter on every call.
    /// </summary>
    public IOrganizationViewPresenter GetOrganizationViewPresenter() => CreateOrganizationViewPresenter();

    /// <summary>
    /// Cached per organization id through CreateEnvironmentPresenter.
    /// </summary>
    public IEnvironmentViewPresenter GetEnvironmentPresenter(OrganizationId id) => _environmentViewPresenter
        .Get(id, CreateEnvironmentPresenter);

    public IHomeNavControllerPresenter GetHomeNavPresenter() => _homeNavViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ => CreateHomeNavPresenter());
    
    /// <summary>
    /// Cached per package id; see CreateApplicationPackageContentPresenter for which environment it
    /// uses.
    /// </summary>
    public IApplicationPackageContentPresenter GetApplicationPackageContentPresenter(ApplicationPackageId id) =>
        _applicationPackageContentPresenter.Get(id, CreateApplicationPackageContentPresenter);

    /// <summary>
    /// A null argument is looked up under a key built from default app, version and package ids,
    /// and the factory is still handed the original argument.
    /// </summary>
    public INavAppExecutionViewPresenter GetNavAppExecutionPresenter(NavAppExecutionStartParameters? startParameters) =>
        _navAppExecutionViewPresenter.Get(
            startParameters ?? new NavAppExecutionStartParameters(new AppVersionReference(default(AppId), default(AppVersion)), default(ApplicationPackageId)), 
            _ => CreateNavAppExecutionViewPresenter(startParameters));

    /// <summary>
    /// Cached per environment and cleared only through the callback held by the home nav presenter.
    /// </summary>
    public IProfileViewPresenter GetProfilePresenter() => _profileViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ => CreateProfilePresenter());

    /// <summary>
    /// One picker presenter per service and characteristic pair.
    /// </summary>
    public IBleDevicePickerPresenter GetBleDevicePickerPresenter(
        (ServiceId serviceId, CharacteristicId characteristicId) pair) => _bleDevicePickerPresenter.Get(
        pair,
        CreateBleDevicePickerPresenter);

    public ISettingsViewPresenter GetSettingsViewPresenter() => _settingsViewPresenter.Get(
        _environmentKeyProvider.GetCurrentEnvironmentKey(),
        _ => CreateSettingsViewPresenter());

    /// <summary>
    /// Returns the external scanner service given to the constructor.
    /// </summary>
    public IExternalScannerService GetZebraScannerService() => _externalScannerService;

    public IBluetoothPermissionHandler GetBluetoothPermissionHandler() => _bluetoothPermissionHandler;

    public IEnvironmentKeyProvider GetEnvironmentKeyProvider() => _environmentKeyProvider;
}
