/*
 * Forwards every presenter, view-model, string and service request made through the IViewInjector
 * interface to one inner IViewInjector, which is set at runtime. Callers can hold this object
 * before the real injector exists; they check IsInitialized and call Set, and each later call
 * reads the field at that moment. Until a non-null injector has been set, every member that
 * returns a value throws ProgrammerSanityException. The three void members instead do nothing. The
 * only state is that single reference: no results are cached, changed or checked here beyond the
 * null test.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Framework;
using Client.ViewModels;
using Microsoft.AspNetCore.Components.Forms;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.EnvironmentInfo;
using Client.Web.Component.Shared.Misc;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Framework.Util;
using Client.Shared.Composition;

namespace Client.Web.Component.Shared.Composition;

public class ViewInjectorManager : IViewInjector
{
    /// <summary>
    /// Remains null until Set receives a non-null injector. Set(null) returns it to that state.
    /// Every member dereferences it on each call rather than copying it.
    /// </summary>
    private IViewInjector _viewInjector;

    /// <summary>
    /// Reports true as soon as Set has stored a non-null injector, and false again after Set(null).
    /// Checking it first is the way to avoid the exception the forwarding members throw when
    /// nothing is set.
    /// </summary>
    public bool IsInitialized()
    {
        return _viewInjector != null;
    }

    /// <summary>
    /// Overwrites any earlier injector without checks. Presenters and resolvers already returned by
    /// the previous injector stay with their callers; only calls made afterwards go to the new one.
    /// </summary>
    public void Set(IViewInjector viewInjector)
    {
        _viewInjector = viewInjector;
    }

    /// <summary>
    /// Holds the pattern most members below repeat. The call is written as `_viewInjector?.X() ??
    /// throw`, so while the field is null the `?.` yields null and the `??` runs the throw. The
    /// same throw also fires when an injector is set but returns null itself. A null result
    /// therefore surfaces as "not created or set yet", even though IsInitialized would report true.
    /// </summary>
    public CompositionService<BlazorStorageResolver> GetCompositionService()
    {
        return _viewInjector?.GetCompositionService() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Only the null test above stands between the caller and the inner injector. Whether each call
    /// yields a fresh presenter or a shared one is decided entirely by the set injector.
    /// </summary>
    public ILoginViewPresenter CreateLoginViewPresenter()
    {
        return _viewInjector?.CreateLoginViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IOrganizationViewPresenter CreateOrganizationViewPresenter()
    {
        return _viewInjector?.CreateOrganizationViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IHomeNavControllerPresenter CreateHomeNavViewPresenter()
    {
        return _viewInjector?.CreateHomeNavViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Although named Get rather than Create, this forwards exactly like the Create members. Any
    /// reuse of one home presenter across calls is up to the inner injector.
    /// </summary>
    public IHomeViewPresenter GetHomeViewPresenter()
    {
        return _viewInjector?.GetHomeViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IExecutionViewPresenter CreateExecutionViewPresenter()
    {
        return _viewInjector?.CreateExecutionViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IProfileViewPresenter CreateProfileViewPresenter()
    {
        return _viewInjector?.CreateProfileViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ISearchViewPresenter CreateSearchViewPresenter()
    {
        return _viewInjector?.CreateSearchViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// The transition argument reaches the inner injector unchanged. When no injector is set it is
    /// never looked at, because the throw happens first.
    /// </summary>
    public IInboxViewPresenter CreateInboxViewPresenter(InboxTransition transition)
    {
        return _viewInjector?.CreateInboxViewPresenter(transition) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ProfileViewModel CreateProfileViewModel()
    {
        return _viewInjector?.CreateProfileViewModel() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SettingsViewModel CreateSettingsViewModel()
    {
        return _viewInjector?.CreateSettingsViewModel() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// The start info is passed straight through to build the script view model; no copy is kept
    /// here.
    /// </summary>
    public ScriptViewModel CreateScriptViewModel(DiagnosticStartInfo startInfo)
    {
        return _viewInjector?.CreateScriptViewModel(startInfo) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ISyncWorkViewPresenter CreateSyncWorkViewPresenter()
    {
        return _viewInjector?.CreateSyncWorkViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Unlike its neighbours this member has no Create or Get prefix, but it forwards the execution
    /// id in the same way and applies the same null-to-exception rule.
    /// </summary>
    public ISyncWorkContentViewPresenter SyncWorkContentViewPresenter(ExecutionId executionId)
    {
        return _viewInjector?.SyncWorkContentViewPresenter(executionId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }
    
    /// <summary>
    /// For IMaybe results only a null reference triggers the throw. An IMaybe that holds no
    /// presenter still passes back to the caller. "No presenter for this row" therefore reaches
    /// callers as an empty maybe, while a missing injector reaches them as an exception.
    /// </summary>
    public IMaybe<IGridDetailPresenter> GetGridDetailPresenter(GridRowId gridRowId)
    {
        return _viewInjector?.GetGridDetailPresenter(gridRowId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IMaybe<IListSelectionListPresenter> GetListPresenter(ListSelectionInstanceId instanceId)
    {
        return _viewInjector?.GetListPresenter(instanceId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Camera and gallery annotation lookups share the IAnnotationPresenter result type but differ
    /// in key: a CameraInstanceId here, a plain Guid below. Each is passed to its own inner method.
    /// </summary>
    public IMaybe<IAnnotationPresenter> GetCameraAnnotationPresenter(CameraInstanceId instanceId)
    {
        return _viewInjector?.GetCameraAnnotationPresenter(instanceId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IMaybe<IAnnotationPresenter> GetGalleryAnnotationPresenter(Guid instanceId)
    {
        return _viewInjector?.GetGalleryAnnotationPresenter(instanceId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Looks up an errand list presenter by id. Its counterpart RemoveErrandListPresenter further
    /// down is forwarded with the same Guid.
    /// </summary>
    public IMaybe<ISubTaskErrandListPresenter> GetErrandListPresenter(Guid errandListId)
    {
        return _viewInjector?.GetErrandListPresenter(errandListId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }
    
    /// <summary>
    /// The organization id goes to the inner injector, and its presenter is returned as-is.
    /// </summary>
    public IEnvironmentViewPresenter GetEnvironmentViewPresenter(OrganizationId organizationId)
    {
        return _viewInjector?.GetEnvironmentViewPresenter(organizationId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IApplicationPackageContentPresenter GetApplicationPackageContentViewPresenter(ApplicationPackageId id)
    {
        return _viewInjector?.GetApplicationPackageContentViewPresenter(id) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// The start parameters are handed over whole; no field of them is read here.
    /// </summary>
    public INavAppExecutionViewPresenter GetNavAppExecutionViewPresenter(NavAppExecutionStartParameters startParameters)
    {
        return _viewInjector?.GetNavAppExecutionViewPresenter(startParameters) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ILocalDataViewPresenter CreateLocalDataViewPresenter()
    {
        return _viewInjector?.CreateLocalDataViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }
    
    public IMyDataViewPresenter CreateMyDataViewPresenter()
    {
        return _viewInjector?.CreateMyDataViewPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }
    
    /// <summary>
    /// Forwards the AppId and returns the inner injector's content presenter for local data,
    /// applying the same null rule as the rest.
    /// </summary>
    public ILocalDataContentViewPresenter OfflineDataContentViewPresenter(AppId appId)
    {
        return _viewInjector?.OfflineDataContentViewPresenter(appId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Unlike the value-returning members, this void forwarder does nothing when no injector is
    /// set. Removing an errand list presenter before Set is silently ignored.
    /// </summary>
    public void RemoveErrandListPresenter(Guid errandListId)
    {
        _viewInjector?.RemoveErrandListPresenter(errandListId);
    }

    /// <summary>
    /// When called before Set, the start info is dropped: it is not held here for a later injector.
    /// Execution start info must therefore be supplied after Set.
    /// </summary>
    public void SetExecutionStartInfo(ExecutionStartInfo executionStartInfo)
    {
        _viewInjector?.SetExecutionStartInfo(executionStartInfo);
    }

    /// <summary>
    /// This method is not async, so with no injector set the exception is thrown to the caller
    /// synchronously rather than stored in a faulted Task. A null Task from the inner injector
    /// throws the same way.
    /// </summary>
    public Task ProcessWebLink(WindowsDesignerLegacyDiagnosticLink webLink)
    {
        return _viewInjector?.ProcessWebLink(webLink) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Like the other void members, this is a no-op while no injector is set, so no auth check runs
    /// and no error is raised.
    /// </summary>
    public void CheckRegularAuthState()
    {
        _viewInjector?.CheckRegularAuthState();
    }

    /// <summary>
    /// String providers from here down are obtained fresh from the inner injector on every call.
    /// This class keeps none of them, so a new injector's strings are used from the next call.
    /// </summary>
    public IFilePreviewStrings CreateFilePreviewStrings()
    {
        return _viewInjector?.CreateFilePreviewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IEnvironmentViewStrings CreateEnvironmentViewStrings()
    {
        return _viewInjector?.CreateEnvironmentViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// The return type is IKeyboardShortcutsViewStrings despite the name. This class only passes
    /// through whatever CreateEnvironmentInfoViewStrings returns on the inner injector.
    /// </summary>
    public IKeyboardShortcutsViewStrings CreateEnvironmentInfoViewStrings()
    {
        return _viewInjector?.CreateEnvironmentInfoViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IApplicationStrings CreateApplicationStrings()
    {
        return _viewInjector?.CreateApplicationStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IApplicationLinkStrings CreateApplicationLinkStrings()
    {
        return _viewInjector?.CreateApplicationLinkStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// The SingleTranslationResolver forms come from separate inner methods from the plain string
    /// interfaces. For example, CreateSingleHomeViewStrings and CreateHomeViewStrings call two
    /// different members and return two different types.
    /// </summary>
    public SingleTranslationResolver<IHomeViewStrings> CreateSingleHomeViewStrings()
    {
        return _viewInjector?.CreateSingleHomeViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SingleTranslationResolver<INavAppExecutionViewStrings> CreateSingleNavAppViewStrings()
    {
        return _viewInjector?.CreateSingleNavAppViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SingleTranslationResolver<IProfileViewStrings> CreateSingleProfileViewStrings()
    {
        return _viewInjector?.CreateSingleProfileViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SingleTranslationResolver<IContextualMenuStrings> CreateSingleContextualMenuStrings()
    {
        return _viewInjector?.CreateSingleContextualMenuStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SingleTranslationResolver<ISearchViewStrings> CreateSingleSearchViewStrings()
    {
        return _viewInjector?.CreateSingleSearchViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Only the settings strings in this group are wrapped in a SingleTranslationResolver without
    /// "Single" in the member name. The forwarding is the same.
    /// </summary>
    public SingleTranslationResolver<ISettingsStrings> CreateSettingsViewStrings()
    {
        return _viewInjector?.CreateSettingsViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SingleTranslationResolver<ISignatureStrings> CreateSingleSignatureStrings()
    {
        return _viewInjector?.CreateSingleSignatureStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// This resolver carries the same IKeyboardShortcutsViewStrings type as
    /// CreateEnvironmentInfoViewStrings above. The two reach the inner injector through separate
    /// methods.
    /// </summary>
    public SingleTranslationResolver<IKeyboardShortcutsViewStrings> CreateSingleEnvironmentInfoViewStrings()
    {
        return _viewInjector?.CreateSingleEnvironmentInfoViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SingleTranslationResolver<ISyncWorkContextualMenuStrings> CreateSyncWorkContextualMenuStrings()
    {
        return _viewInjector?.CreateSyncWorkContextualMenuStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public SingleTranslationResolver<IDateTimeStrings> CreateDateTimeStrings()
    {
        return _viewInjector?.CreateDateTimeStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// The resolver's type argument is IMyDataStrings, the same interface returned plainly by
    /// CreateOfflineStrings below.
    /// </summary>
    public SingleTranslationResolver<IMyDataStrings> CreateSingleOfflineStrings()
    {
        return _viewInjector?.CreateSingleOfflineStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IOrganizationViewStrings CreateOrganizationViewStrings()
    {
        return _viewInjector?.CreateOrganizationViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IGridStrings CreateGridStrings()
    {
        return _viewInjector?.CreateGridStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// This is the plain counterpart of CreateSingleHomeViewStrings and returns IHomeViewStrings
    /// directly.
    /// </summary>
    public IHomeViewStrings CreateHomeViewStrings()
    {
        return _viewInjector?.CreateHomeViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IMyDataStrings CreateOfflineStrings()
    {
        return _viewInjector?.CreateOfflineStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IInboxStrings CreateInboxStrings()
    {
        return _viewInjector?.CreateInboxStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Both this member and CreateExecutionViewStrings return IExecutionStrings but call different
    /// inner methods. Whether they give the same object is up to the set injector.
    /// </summary>
    public IExecutionStrings CreateExecutionStrings()
    {
        return _viewInjector?.CreateExecutionStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IDialogStrings CreateDialogStrings()
    {
        return _viewInjector?.CreateDialogStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IDatePickerStrings CreateDatePickerStrings()
    {
        return _viewInjector?.CreateDatePickerStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IHomeNavControllerStrings CreateHomeNavControllerStrings()
    {
        return _viewInjector?.CreateHomeNavControllerStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IProfileViewStrings CreateProfileViewStrings()
    {
        return _viewInjector?.CreateProfileViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ISignatureStrings CreateSignatureStrings()
    {
        return _viewInjector?.CreateSignatureStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ICameraStrings CreateCameraStrings()
    {
        return _viewInjector?.CreateCameraStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ISearchViewStrings CreateSearchViewStrings()
    {
        return _viewInjector?.CreateSearchViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// This is the second IExecutionStrings source, forwarded to the inner
    /// CreateExecutionViewStrings rather than CreateExecutionStrings.
    /// </summary>
    public IExecutionStrings CreateExecutionViewStrings()
    {
        return _viewInjector?.CreateExecutionViewStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IDiagnosticPanelStrings CreateDiagnosticStrings()
    {
        return _viewInjector?.CreateDiagnosticStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IUserStepStrings CreateUserStepStrings()
    {
        return _viewInjector?.CreateUserStepStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IContextualMenuStrings CreateContextualMenuStrings()
    {
        return _viewInjector?.CreateContextualMenuStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IUnsupportedControlStrings CreateUnsupportedStrings()
    {
        return _viewInjector?.CreateUnsupportedStrings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Settings are read through the inner injector on every call, so after Set replaces it,
    /// GetSettings reflects the new injector's settings.
    /// </summary>
    public ISettings GetSettings()
    {
        return _viewInjector?.GetSettings() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Like the other IMaybe lookups, an empty maybe passes through, and only a null reference or a
    /// missing injector throws.
    /// </summary>
    public IMaybe<ISignatureFullscreenPresenter> GetSignaturePresenter(SignatureInstanceId instanceId)
    {
        return _viewInjector?.GetSignaturePresenter(instanceId) ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Scanner and sound services follow the same rule. A caller that asks for them before Set gets
    /// the exception rather than a null.
    /// </summary>
    public IWedgeScannerListener GetWedgeScannerListener()
    {
        return _viewInjector?.GetWedgeScannerListener() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ISoundService GetSoundService()
    {
        return _viewInjector?.GetSoundService() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// The return type is written fully qualified as Client.ViewModels.Misc.IGridRowProvider, and
    /// the inner result is returned unchanged.
    /// </summary>
    public Client.ViewModels.Misc.IGridRowProvider CreateGridRowPerPageProvider()
    {
        return _viewInjector?.CreateGridRowPerPageProvider() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public Client.ViewModels.Misc.IUserStepExpandedProvider CreateUserStepExpandedProvider()
    {
        return _viewInjector?.CreateUserStepExpandedProvider() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ILinkWriter GetLinkWriter()
    {
        return _viewInjector?.GetLinkWriter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IInstallationSelection GetInstallationSelection()
    {
        return _viewInjector?.GetInstallationSelection() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Returns the concrete EnvironmentSelection type from the inner injector rather than an
    /// interface; the forwarding itself is unchanged.
    /// </summary>
    public EnvironmentSelection GetEnvironmentSelector()
    {
        return _viewInjector?.GetEnvironmentSelector() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public IThemeManager CreateThemeManager()
    {
        return _viewInjector?.CreateThemeManager() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    public ILanguageService GetLanguageService()
    {
        return _viewInjector?.GetLanguageService() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }

    /// <summary>
    /// Written as `(_viewInjector ?? throw).HasSession()` so the exception depends only on the
    /// field. A false result from a set injector comes back as false. For example, with no injector
    /// the call throws, and with one whose session is absent it returns false.
    /// </summary>
    public bool HasSession()
    {
        return (_viewInjector ?? throw new ProgrammerSanityException("View injector is not created or set yet...")).HasSession();
    }

    /// <summary>
    /// This is the last forwarder and follows the usual rule: a null field or a null presenter from
    /// the inner injector both raise ProgrammerSanityException.
    /// </summary>
    public IDiagnosticConnectionPresenter GetDiagnosticConnectionPresenter()
    {
        return _viewInjector?.GetDiagnosticConnectionPresenter() ?? throw new ProgrammerSanityException("View injector is not created or set yet...");
    }
}
