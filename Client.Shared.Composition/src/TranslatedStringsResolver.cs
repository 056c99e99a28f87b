/*
 * Maps each requested strings interface to an implementation type and builds that implementation
 * from the current Translations object, caching one instance per interface type. Resolve checks
 * the cache first, then the map, and throws if T has no mapping. SetNewTranslation replaces the
 * shared Translations, empties the cache and publishes on both receivers, so later Resolve calls
 * build instances from the new translation. The cache is a concurrent dictionary, so Resolve can
 * be called from several threads. GetImplementations supplies a ready-made
 * interface-to-implementation map of the same shape as the constructor's map parameter.
 */
using System.Collections.Concurrent;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageViewer;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Resolution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Impl.EnvironmentInfo;
using ElbeRix.Flow.Client.Presenter.Impl.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Home;
using ElbeRix.Flow.Client.Presenter.Impl.HomeNav;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Flow.Client.Presenter.Impl.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Login.BasicAuth;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.Impl.Network;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.Impl.Profile;
using ElbeRix.Flow.Client.Presenter.Impl.Search;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling.Launch;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.EnvironmentInfo;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling.Launch;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Strings;
using ElbeRix.Framework;

namespace Client.Shared.Composition;

/// <summary>
/// Resolved strings objects stay valid only until the next SetNewTranslation. Holders subscribe to
/// a receiver and resolve again when it publishes.
/// </summary>
public class TranslatedStringsResolver:ITranslatedStringsResolver
{
    /// <summary>
    /// Lookups use exactly typeof(T). Asking for an implementation type, or for an interface that
    /// is not a key, ends in the exception at the bottom of Resolve.
    /// </summary>
    private readonly IDictionary<Type,Type> _stringsImplInterfaces;
    /// <summary>
    /// Keyed by the requested interface type, not by the implementation. Two interfaces mapped to
    /// the same class therefore get separate cached instances, each built on its own first request.
    /// </summary>
    private readonly ConcurrentDictionary<Type,object> _translations=new();
    /// <summary>
    /// Not readonly, because SetNewTranslation swaps it at runtime. Every new instance and
    /// GetCurrentLanguageCode read whichever value is current.
    /// </summary>
    private Translations _translation;

    public TranslatedStringsResolver(Translations translation,IDictionary<Type,Type> stringsImplInterfaces)
    {
        _translation = translation;
        _stringsImplInterfaces = stringsImplInterfaces;
    }

    /// <summary>
    /// The cache is cleared before publishing. A subscriber that calls Resolve while handling the
    /// notification then gets a fresh instance built from the new translation, not one left over
    /// from the old one.
    /// </summary>
    public void SetNewTranslation(Translations translation)
    {
        _translation = translation;
        _translations.Clear();
        // The weak receiver is notified before the strong one.
        _weakReceiver.Publish();
        _receiver.Publish();
    }

    /// <summary>
    /// Returns the cached instance for T if there is one. Otherwise it builds one from the mapped
    /// implementation type and the current translation, caches it and returns it.
    /// </summary>
    public T Resolve<T>() where T : IStrings
    {
        // A cache hit returns at once, so repeated calls for the same T get the same object until
        // the next translation change.
        if(_translations.TryGetValue(typeof(T),out var existentTranslations))
            if(existentTranslations is T strings) return strings;
        
        // The mapped type is the class that gets created. For example, asking for IResizeStrings
        // creates a FileGalleryStrings.
        if(_stringsImplInterfaces.TryGetValue(typeof(T),out var implType))
        {
            // The instance is built before the cache insert. Under a race, several threads may
            // each create one, but only one ends up stored.
            var translated = IStrings.Create<T>(implType, _translation);
            // If another thread cached T first, its instance is returned.
            return (T)_translations.GetOrAdd(typeof(T),translated);
        }
        // Reached when T has no mapped implementation.
        throw new ProgrammerSanityException($"Something is wrong when trying to resolve: {typeof(T)}");
    }

    /// <summary>
    /// Both receivers are created once per resolver and live for its whole lifetime. The getters
    /// below hand out these same objects, so every subscriber hears the publishes made by
    /// SetNewTranslation.
    /// </summary>
    private readonly WeakReceiver _weakReceiver = new();
    private readonly Receiver _receiver=new();
    
    /// <summary>
    /// Callers subscribe through these to learn when cached strings have been dropped and need
    /// resolving again.
    /// </summary>
    public WeakReceiver GetWeakReceiver()=>_weakReceiver;
    public Receiver GetStrongReceiver()=>_receiver;
    /// <summary>
    /// Delegates to the current translation, so the result changes right after SetNewTranslation.
    /// </summary>
    public string GetCurrentLanguageCode() => _translation.GetCurrentLanguageCode();


    /// <summary>
    /// Builds a new dictionary on every call, so a caller can add or replace entries without
    /// affecting other callers. IResizeStrings and IFileGalleryStrings both map to
    /// FileGalleryStrings, so that class serves two interfaces.
    /// </summary>
    public static Dictionary<Type, Type> GetImplementations() => new()
    {
        {typeof(IApplicationStrings), typeof(ApplicationStrings)},
        {typeof(IResizeStrings), typeof(FileGalleryStrings)},
        {typeof(IFileGalleryStrings), typeof(FileGalleryStrings)},
        {typeof(IUserStepStrings), typeof(UserStepStrings)},
        {typeof(IExecutionStrings), typeof(ExecutionStrings)},
        {typeof(ITextInputStrings), typeof(TextInputStrings)},
        {typeof(IDialogStrings), typeof(DialogStrings)},
        {typeof(IFailureStrings), typeof(FailureStrings)},
        {typeof(IDatePickerStrings), typeof(DatePickerStrings)},
        {typeof(IDateTimeStrings), typeof(DateTimeStrings)},
        {typeof(ICameraScannerServiceStrings), typeof(CameraScannerServiceStrings)},
        {typeof(IExternalAuthenticationStrings), typeof(ExternalAuthenticationStrings)},
        {typeof(IFilePickerStrings), typeof(FilePickerStrings)},
        {typeof(IFilePreviewStrings), typeof(FilePreviewStrings)},
        {typeof(IBluetoothStrings), typeof(BluetoothStrings)},
        {typeof(IInteractiveAuthenticationStrings), typeof(InteractiveAuthenticationStrings)},
        {typeof(IBasicAuthenticationStrings), typeof(BasicAuthenticationStrings)},
        {typeof(ISettingsStrings), typeof(SettingsStrings)},
        {typeof(ISearchViewStrings), typeof(SearchViewStrings)},
        {typeof(IApplicationLinkStrings), typeof(ApplicationLinkStrings)},
        {typeof(IProfileViewStrings), typeof(ProfileViewStrings)},
        {typeof(IOrganizationViewStrings), typeof(OrganizationViewStrings)},
        {typeof(ILoginStrings), typeof(LoginStrings)},
        {typeof(IHomeNavControllerStrings), typeof(HomeNavControllerStrings)},
        {typeof(INavAppExecutionViewStrings), typeof(NavAppExecutionViewStrings)},
        {typeof(IHomeViewStrings), typeof(HomeViewStrings)},
        {typeof(IContentViewStrings), typeof(ContentViewStrings)},
        {typeof(IMyDataStrings), typeof(MyDataStrings)},
        {typeof(ILocalDataResourceContextualMenuStrings), typeof(LocalDataResourceContextualMenuStrings)},
        {typeof(ISyncWorkContextualMenuStrings), typeof(SyncWorkContextualMenuStrings)},
        {typeof(IInboxStrings), typeof(InboxStrings)},
        {typeof(IContextualMenuStrings), typeof(ContextualMenuStrings)},
        {typeof(IDiagnosticConnectionStrings), typeof(DiagnosticConnectionStrings)},
        {typeof(IDiagnosticConnectionViewStrings), typeof(DiagnosticConnectionViewStrings)},
        {typeof(IDiagnosticModeStrings), typeof(DiagnosticModeStrings)},
        {typeof(IDiagnosticPanelStrings), typeof(DiagnosticPanelStrings)},
        {typeof(IDiagnosticStateStrings), typeof(DiagnosticStateStrings)},
        {typeof(IUnsupportedControlStrings),typeof(UnsupportedControlStrings)},
        {typeof(ITimePickerStrings),typeof(TimePickerStrings)},
        {typeof(ISignatureStrings),typeof(SignatureStrings)},
        {typeof(IMenuSelectionStrings),typeof(MenuSelectionStrings)},
        {typeof(IListSelectionStrings),typeof(ListSelectionStrings)},
        {typeof(IImageViewerStrings),typeof(ImageViewerStrings)},
        {typeof(IGridStrings),typeof(GridStrings)},
        {typeof(IGpsStrings),typeof(GpsStrings)},
        {typeof(IExternalAppServiceStrings),typeof(ExternalAppServiceStrings)},
        {typeof(ICameraStrings),typeof(CameraStrings)},
        {typeof(ICalendarStrings),typeof(CalendarStrings)},
        {typeof(IKeyboardShortcutsViewStrings), typeof(KeyboardShortcutsViewStrings)},
        {typeof(IEnvironmentViewStrings), typeof(EnvironmentViewStrings)},
        {typeof(IExternalScannerStrings),typeof(ExternalScannerStrings)},
        {typeof(IAppLaunchInitiatorStrings),typeof(AppLaunchInitiatorStrings)},
    };

    }
