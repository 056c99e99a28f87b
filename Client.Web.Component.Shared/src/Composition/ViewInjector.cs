/*
 * Gives Blazor pages and components their presenters, translated string sets, view models and
 * services. Most of this is passed straight through to one shared CompositionService. It also
 * handles legacy diagnostic web links. The link is turned into a start info, the home presenter is
 * reloaded with a temporary BlankHomeView enrolled, and then either an app or inbox is started or
 * a ScriptDialog is opened. The only mutable state is a set of nullable SingleTranslationResolver
 * fields. Each is created on its first request and then reused for the lifetime of the injector.
 * CheckRegularAuthState applies the stored language before it picks the login or home route.
 */
using Client.Core;
using Client.Glossary;
using Client.ViewModels;
using Client.Shared.Composition;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Services;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.EnvironmentInfo;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Engine.Scripting2;

namespace Client.Web.Component.Shared.Composition;

/// <summary>
/// Implements IViewInjector mostly by forwarding, so a behaviour change for a presenter or service
/// belongs in CompositionService rather than here.
/// </summary>
public class ViewInjector : IViewInjector
{
    /// <summary>
    /// Source of every presenter, resolver, store and state object handed out below; all methods
    /// depend on it being set by the constructor.
    /// </summary>
    private readonly CompositionService<BlazorStorageResolver> _compositionService;

    /// <summary>
    /// Used for the login and home redirects and given to each temporary BlankHomeView created
    /// while handling diagnostic links.
    /// </summary>
    private readonly INavigationManager _navigationManager;
    /// <summary>
    /// Opens the ScriptDialog for parameterised diagnostic links and is also passed to each
    /// BlankHomeView.
    /// </summary>
    private readonly IDialogService _dialogService;
    /// <summary>
    /// These resolver fields stay null until their matching Create method is first called. After
    /// that the same instance is returned on every call, so all callers share it.
    /// </summary>
    private SingleTranslationResolver<IHomeViewStrings>? _homeViewStringsResolver;
    private SingleTranslationResolver<IContextualMenuStrings>? _contextualStringsResolver;
    private SingleTranslationResolver<ISearchViewStrings>? _searchViewStringsResolver;
    private SingleTranslationResolver<IMyDataStrings>? _offlineViewStringsResolver;
    private SingleTranslationResolver<ISettingsStrings>? _settingsStringsResolver;
    private SingleTranslationResolver<ISignatureStrings>? _signatureStringsResolver;
    /// <summary>
    /// Holds the IKeyboardShortcutsViewStrings resolver that CreateSingleEnvironmentInfoViewStrings
    /// returns; the field name and the string type differ, so search by type when tracing it.
    /// </summary>
    private SingleTranslationResolver<IKeyboardShortcutsViewStrings>? _environmentInfoViewStringsResolver;
    private SingleTranslationResolver<ISyncWorkContextualMenuStrings>? _syncWorkContextualMenuStringsResolver;
    private SingleTranslationResolver<IDateTimeStrings>? _dateTimeStringsResolver;
    private SingleTranslationResolver<IProfileViewStrings>? _profileViewStringsResolver;
    private SingleTranslationResolver<INavAppExecutionViewStrings>? _navAppStringsResolver;

    /// <summary>
    /// Only stores the three dependencies and checks none of them for null, so a null argument
    /// surfaces only when a method first uses it.
    /// </summary>
    public ViewInjector(
        CompositionService<BlazorStorageResolver> compositionService,
        INavigationManager navigationManager,
        IDialogService dialogService)
    {
        _compositionService = compositionService;
        _navigationManager = navigationManager;
        _dialogService = dialogService;
    }

    /// <summary>
    /// Always reports true because this class keeps no initialization state of its own; anything
    /// that needs setup lives behind the composition service.
    /// </summary>
    public bool IsInitialized()
    {
        return true;
    }

    public ISettings GetSettings()
    {
        return _compositionService.GetSettings();
    }

    /// <summary>
    /// Each call builds a new ScriptViewModel. The presenter is looked up with the app id, the app
    /// version converted by ToContentKey, the package id and the component versions, all taken from
    /// startInfo. The view model also receives freshly resolved dialog strings.
    /// </summary>
    public ScriptViewModel CreateScriptViewModel(DiagnosticStartInfo startInfo)
    {
        var scriptViewModel = new ScriptViewModel(
            _compositionService.GetScriptPresenter(startInfo.AppId, startInfo.AppVersion.ToContentKey(), startInfo.PackageId, startInfo.ComponentVersion),
            _compositionService.GetTranslatedStringsResolver().Resolve<IDialogStrings>());
        return scriptViewModel;
    }

    public IDiagnosticConnectionPresenter GetDiagnosticConnectionPresenter()
    {
        return _compositionService.GetDiagnosticConnectionPresenter();
    }

    public ILinkWriter GetLinkWriter()
    {
        return _compositionService.GetLinkWriter();
    }

    public IInstallationSelection GetInstallationSelection()
    {
        return _compositionService.GetInstallationSelection();
    }

    public EnvironmentSelection GetEnvironmentSelector()
    {
        return _compositionService.GetEnvironmentSelector();
    }

    /// <summary>
    /// Turns a legacy diagnostic link into a start action. The handler reads session state, reports
    /// problems through the dialog broadcaster and uses translated strings. If it yields no start
    /// info, the method returns without doing anything.
    /// </summary>
    public async Task ProcessWebLink(WindowsDesignerLegacyDiagnosticLink webLink)
    {
        var handler = new LegacyDiagnosticLinkHandler(_compositionService.GetSessionStateReader(), _compositionService.GetDialogBroadcaster(), _compositionService.GetTranslatedStringsResolver());
        var maybeStartInfo = handler.StartDiagnosticModeSession(webLink);

        // An empty maybe, for example when the handler rejects the link, skips the whole block, so
        // no view is enrolled and no dialog is shown.
        if (maybeStartInfo.TryGetValue(out var startInfo))
        {
            // The branch is chosen by the runtime type of the start info. An unversioned app or
            // inbox goes to StartInboxOrApp, a versioned one to StartInboxOrAppWithVersion, and
            // one with parameters opens the script dialog. Any other type maps to a completed
            // task, so the await below finishes at once.
            Task? subTask =
                startInfo switch
                {
                    LegacyDiagnosticAppOrInboxStartInfo appOrInboxInfo => StartInboxOrApp(appOrInboxInfo.AppId),
                    LegacyDiagnosticAppOrInboxWithVersionStartInfo appOrInboxInfo => StartInboxOrAppWithVersion(appOrInboxInfo.AppId, appOrInboxInfo.AppVersion),
                    LegacyDiagnosticAppWithParametersStartInfo appOrWithStartInfo => StartApplicationWithParameters(appOrWithStartInfo.AppId, appOrWithStartInfo.AppVersion, appOrWithStartInfo.PackageId, appOrWithStartInfo.AssetVersions),
                    _ => Task.CompletedTask
                };

            await subTask;
        }
    }

    /// <summary>
    /// Inboxes are opened in diagnostic mode by id alone. Other apps get a regular start that
    /// carries the architecture found in the reloaded state.
    /// </summary>
    private async Task StartInboxOrApp(AppId appId)
    {
        await this.StartInboxOrApp(appId, (homePresenter, app) => app.IsInbox ? homePresenter.OnOpenInboxInDiagnosticMode.ExecuteAsync(appId) : homePresenter.OnStartApplication.ExecuteAsync(new StartApplicationParameters(appId, app.Architecture)));
    }


    /// <summary>
    /// A presenter needs a view during reload, so a BlankHomeView is enrolled before OnReload and
    /// removed afterwards. FindApp then looks the app up in the refreshed client state, and Item2
    /// of the found tuple is the App passed to startFunc. If the id is not found, startFunc is
    /// never called and nothing is reported.
    /// </summary>
    private async Task StartInboxOrApp(AppId appId, Func<IHomeViewPresenter, App, Task> startFunc)
    {
        var blankHomeView = new BlankHomeView(_navigationManager, _dialogService, new BackgroundTaskRunner());
        var homePresenter = _compositionService.GetHomeViewPresenter();
        var unenroller = homePresenter.Enrol(blankHomeView);
        // Reload must finish before FindApp; otherwise the state may not yet contain an app that
        // was just published.
        await homePresenter.OnReload.ExecuteAsync();
        if (_compositionService.GetClientStateContainer().GetState().FindApp(appId).TryGetValue(out var tuple))
        {
            await startFunc(homePresenter, tuple.Item2);
        }

        // Unenrol comes only after startFunc has completed, so the blank view stays attached for
        // the whole start or open call.
        unenroller.Unenrol();
    }

    /// <summary>
    /// The version matters only for non-inbox apps, which are started in diagnostic mode through an
    /// AppVersionReference. Inboxes take the same path as the unversioned case and ignore
    /// appVersion.
    /// </summary>
    private async Task StartInboxOrAppWithVersion(AppId appId, AppVersion appVersion)
    {
        await this.StartInboxOrApp(appId, (homePresenter, app) => app.IsInbox ? homePresenter.OnOpenInboxInDiagnosticMode.ExecuteAsync(appId) : homePresenter.OnStartApplicationInDiagnosticMode.ExecuteAsync(new StartApplicationInDiagnosticModeParameter(new AppVersionReference(appId, appVersion), app.Architecture)));
    }

    /// <summary>
    /// The reload is done the same way as in StartInboxOrApp, but here the view is unenrolled
    /// straight after it. There is also no FindApp check, so the dialog opens even when the app is
    /// absent from the refreshed state.
    /// </summary>
    private async Task StartApplicationWithParameters(AppId appId, AppVersion appVersion, ApplicationPackageId applicationPackageId, Dictionary<AppId, AppVersion> componentVersions)
    {
        var blankHomeView = new BlankHomeView(_navigationManager, _dialogService, new BackgroundTaskRunner());
        var homePresenter = _compositionService.GetHomeViewPresenter();
        var unenroller = homePresenter.Enrol(blankHomeView);
        await homePresenter.OnReload.ExecuteAsync();
        unenroller.Unenrol();

        var startInfo = new DiagnosticStartInfo(appId, appVersion, applicationPackageId, componentVersions);

        // MudBlazor assigns dialog parameters to component parameters by name, so the "StartInfo"
        // key must match the parameter name on ScriptDialog.
        var parameters = new DialogParameters { { "StartInfo", startInfo } };
        // With BackdropClick false, a click outside the dialog does not close it, so the script
        // session can only be ended from inside the dialog.
        var dialogOptions = new DialogOptions { BackdropClick = false };

        // ShowAsync returns once the dialog is shown rather than when it closes, so this method
        // and ProcessWebLink finish while the dialog is still open.
        await _dialogService.ShowAsync<ScriptDialog>("", parameters, dialogOptions);
    }

    /// <summary>
    /// Shows the texts in the language the user chose, then decides from the app state whether to
    /// navigate to the login page or the home page; the picker chooses which of the two callbacks runs.
    /// </summary>
    public void CheckRegularAuthState()
    {
        // The stored language is applied before the picker runs, so whichever page the picker
        // navigates to renders in the right language.
        _compositionService.GetLanguageService().ApplyStoredLanguage();
        // Switch takes the login callback first and the home callback second; swapping the
        // arguments would send users to the wrong page.
        new ApplicationStartPicker(
            _compositionService.GetAppStateReader(),
            _compositionService.GetApplicationStateSwitcher())
                .Switch(NavigateToLoginView, GoToHomeView);
    }

    /// <summary>
    /// The non-cached string methods below call Resolve on the shared translated-strings resolver
    /// every time. Nothing is stored here, so each call repeats the lookup.
    /// </summary>
    public IGridStrings CreateGridStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IGridStrings>();
    }

    public IHomeViewStrings CreateHomeViewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IHomeViewStrings>();
    }

    public IMyDataStrings CreateOfflineStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IMyDataStrings>();
    }

    public IInboxStrings CreateInboxStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IInboxStrings>();
    }

    public IExecutionStrings CreateExecutionStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IExecutionStrings>();
    }

    public INavAppExecutionViewStrings CreateNavAppStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<INavAppExecutionViewStrings>();
    }

    public ICameraStrings CreateCameraStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<ICameraStrings>();
    }

    public IDialogStrings CreateDialogStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IDialogStrings>();
    }
    public IDatePickerStrings CreateDatePickerStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IDatePickerStrings>();
    }

    public IHomeNavControllerStrings CreateHomeNavControllerStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IHomeNavControllerStrings>();
    }

    public ISearchViewStrings CreateSearchViewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<ISearchViewStrings>();
    }

    /// <summary>
    /// Resolves the same IExecutionStrings type as CreateExecutionStrings, so both names give
    /// callers identical strings.
    /// </summary>
    public IExecutionStrings CreateExecutionViewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IExecutionStrings>();
    }

    public IProfileViewStrings CreateProfileViewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IProfileViewStrings>();
    }

    public IUnsupportedControlStrings CreateUnsupportedStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IUnsupportedControlStrings>();
    }

    public IUserStepStrings CreateUserStepStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IUserStepStrings>();
    }

    public IOrganizationViewStrings CreateOrganizationViewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IOrganizationViewStrings>();
    }

    public IContextualMenuStrings CreateContextualMenuStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IContextualMenuStrings>();
    }

    public IDiagnosticPanelStrings CreateDiagnosticStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IDiagnosticPanelStrings>();
    }

    public IFilePreviewStrings CreateFilePreviewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IFilePreviewStrings>();
    }

    public IEnvironmentViewStrings CreateEnvironmentViewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IEnvironmentViewStrings>();
    }

    /// <summary>
    /// Despite its name, this resolves IKeyboardShortcutsViewStrings, the same type served by the
    /// cached CreateSingleEnvironmentInfoViewStrings.
    /// </summary>
    public IKeyboardShortcutsViewStrings CreateEnvironmentInfoViewStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IKeyboardShortcutsViewStrings>();
    }

    public IApplicationStrings CreateApplicationStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IApplicationStrings>();
    }
    
    public IApplicationLinkStrings CreateApplicationLinkStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<IApplicationLinkStrings>();
    }

    public ISignatureStrings CreateSignatureStrings()
    {
        return _compositionService.GetTranslatedStringsResolver().Resolve<ISignatureStrings>();
    }


    /// <summary>
    /// The ??= assignment creates the resolver only while the field is null. For example, the first
    /// call stores a new instance and a second call returns that same object, so any state it keeps
    /// is shared by every caller.
    /// </summary>
    public SingleTranslationResolver<IHomeViewStrings> CreateSingleHomeViewStrings()
    {
        return _homeViewStringsResolver ??=
            new SingleTranslationResolver<IHomeViewStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    public SingleTranslationResolver<IContextualMenuStrings> CreateSingleContextualMenuStrings()
    {
        return _contextualStringsResolver ??=
            new SingleTranslationResolver<IContextualMenuStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    public SingleTranslationResolver<ISearchViewStrings> CreateSingleSearchViewStrings()
    {
        return _searchViewStringsResolver ??=
            new SingleTranslationResolver<ISearchViewStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    public SingleTranslationResolver<IMyDataStrings> CreateSingleOfflineStrings()
    {
        return _offlineViewStringsResolver ??=
            new SingleTranslationResolver<IMyDataStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    /// <summary>
    /// Cached like the CreateSingle methods even though its name lacks "Single", so callers receive
    /// the shared instance.
    /// </summary>
    public SingleTranslationResolver<ISettingsStrings> CreateSettingsViewStrings()
    {
        return _settingsStringsResolver ??=
            new SingleTranslationResolver<ISettingsStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    public SingleTranslationResolver<ISignatureStrings> CreateSingleSignatureStrings()
    {
        return _signatureStringsResolver ??=
            new SingleTranslationResolver<ISignatureStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    public SingleTranslationResolver<IKeyboardShortcutsViewStrings> CreateSingleEnvironmentInfoViewStrings()
    {
        return _environmentInfoViewStringsResolver ??=
            new SingleTranslationResolver<IKeyboardShortcutsViewStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    /// <summary>
    /// Lazily created and then reused, like the other resolver fields.
    /// </summary>
    public SingleTranslationResolver<ISyncWorkContextualMenuStrings> CreateSyncWorkContextualMenuStrings()
    {
        return _syncWorkContextualMenuStringsResolver ??=
            new SingleTranslationResolver<ISyncWorkContextualMenuStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    /// <summary>
    /// Cached as well, so every date and time consumer shares one resolver for the lifetime of this
    /// injector.
    /// </summary>
    public SingleTranslationResolver<IDateTimeStrings> CreateDateTimeStrings()
    {
        return _dateTimeStringsResolver ??=
            new SingleTranslationResolver<IDateTimeStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }


    public SingleTranslationResolver<IProfileViewStrings> CreateSingleProfileViewStrings()
    {
        return _profileViewStringsResolver ??=
            new SingleTranslationResolver<IProfileViewStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }

    public SingleTranslationResolver<INavAppExecutionViewStrings> CreateSingleNavAppViewStrings()
    {
        return _navAppStringsResolver ??=
            new SingleTranslationResolver<INavAppExecutionViewStrings>(_compositionService.GetTranslatedStringsResolver(), true);
    }


    public ProfileViewModel CreateProfileViewModel()
    {
        return new ProfileViewModel(_compositionService.GetProfilePresenter(), typeof(ViewInjector).Assembly.GetName().Version?.ToString() ?? "-", Assembly.GetAssembly(typeof(Engine.Scripting2.Maybe))?.GetName().Version?.ToString() ?? "-");
    }

    public SettingsViewModel CreateSettingsViewModel()
    {
        // New grid-row and user-step providers are built for each settings view model, both
        // reading the same settings store and settings.
        return new SettingsViewModel(_compositionService.GetSettingsViewPresenter(), CreateGridRowPerPageProvider(), CreateUserStepExpandedProvider());
    }

    /// <summary>
    /// Called by the start picker in CheckRegularAuthState when the app state allows going straight
    /// to the home page.
    /// </summary>
    private void GoToHomeView()
    {
        this._navigationManager.NavigateToHome();
    }

    /// <summary>
    /// The picker's other branch, used when the app state requires a login first.
    /// </summary>
    private void NavigateToLoginView()
    {
        this._navigationManager.NavigateToLogin();
    }

    public IProfileViewPresenter CreateProfileViewPresenter()
    {
        return _compositionService.GetProfilePresenter();
    }

    public ISearchViewPresenter CreateSearchViewPresenter()
    {
        return _compositionService.GetSearchPresenter();
    }

    /// <summary>
    /// Hands out the composition service itself, so callers can reach members that this facade does
    /// not wrap.
    /// </summary>
    public CompositionService<BlazorStorageResolver> GetCompositionService()
    {
        return _compositionService;
    }

    public ILoginViewPresenter CreateLoginViewPresenter()
    {
        return _compositionService.GetLoginViewPresenter();
    }

    public IOrganizationViewPresenter CreateOrganizationViewPresenter()
    {
        return _compositionService.GetOrganizationViewPresenter();
    }

    public IEnvironmentViewPresenter GetEnvironmentViewPresenter(OrganizationId id)
    {
        return _compositionService.GetEnvironmentPresenter(id);
    }

    public IApplicationPackageContentPresenter GetApplicationPackageContentViewPresenter(ApplicationPackageId id)
    {
        return _compositionService.GetApplicationPackageContentPresenter(id);
    }

    public INavAppExecutionViewPresenter GetNavAppExecutionViewPresenter(NavAppExecutionStartParameters startParameters)
    {
        return _compositionService.GetNavAppExecutionPresenter(startParameters);
    }

    /// <summary>
    /// Every errand list presenter held by the composition service is cleared before the home nav
    /// presenter is returned. Any errand list ids obtained earlier will no longer find a presenter
    /// after this call.
    /// </summary>
    public IHomeNavControllerPresenter CreateHomeNavViewPresenter()
    {
        _compositionService.ClearErrandListPresenters();
        return _compositionService.GetHomeNavPresenter();
    }

    public IHomeViewPresenter GetHomeViewPresenter()
    {
        return _compositionService.GetHomeViewPresenter();
    }

    /// <summary>
    /// The transition is passed through unchanged and decides which inbox presenter the composition
    /// service returns.
    /// </summary>
    public IInboxViewPresenter CreateInboxViewPresenter(InboxTransition transition)
    {
        return _compositionService.GetInboxPresenter(transition);
    }

    public ILocalDataViewPresenter CreateLocalDataViewPresenter()
    {
        return _compositionService.GetLocalDataViewPresenter();
    }

    public IMyDataViewPresenter CreateMyDataViewPresenter()
    {
        return _compositionService.GetMyDataViewPresenter();
    }

    public ILocalDataContentViewPresenter OfflineDataContentViewPresenter(AppId appId)
    {
        return _compositionService.GetLocalDataContentViewPresenter(appId);
    }

    public ISyncWorkViewPresenter CreateSyncWorkViewPresenter()
    {
        return _compositionService.GetSyncWorkViewPresenter();
    }

    public ISyncWorkContentViewPresenter SyncWorkContentViewPresenter(ExecutionId executionId)
    {
        return _compositionService.GetSyncWorkContentViewPresenter(executionId);
    }

    /// <summary>
    /// Stores the start info in the composition service; the execution presenter requested later is
    /// expected to read it, so call this first.
    /// </summary>
    public void SetExecutionStartInfo(ExecutionStartInfo executionStartInfo)
    {
        _compositionService.SetExecutionStartInfo(executionStartInfo);
    }

    /// <summary>
    /// Removes one errand list presenter by id, unlike the clear-all step in
    /// CreateHomeNavViewPresenter.
    /// </summary>
    public void RemoveErrandListPresenter(Guid errandListId)
    {
        _compositionService.RemoveErrandListPresenter(errandListId);
    }

    public IExecutionViewPresenter CreateExecutionViewPresenter()
    {
        return _compositionService.GetExecutionPresenter();
    }

    /// <summary>
    /// These lookups return IMaybe, so callers must handle the empty case when no presenter is
    /// registered for the given id.
    /// </summary>
    public IMaybe<IGridDetailPresenter> GetGridDetailPresenter(GridRowId gridRowId)
    {
        return _compositionService.GetGridDetailPresenter(gridRowId);
    }

    public IMaybe<IListSelectionListPresenter> GetListPresenter(ListSelectionInstanceId instanceId)
    {
        return _compositionService.GetListPresenter(instanceId);
    }

    public IMaybe<ISignatureFullscreenPresenter> GetSignaturePresenter(SignatureInstanceId instanceId)
    {
        return _compositionService.GetSignaturePresenter(instanceId);
    }

    public IMaybe<IAnnotationPresenter> GetCameraAnnotationPresenter(CameraInstanceId instanceId)
    {
        return _compositionService.GetCameraAnnotationPresenter(instanceId);
    }

    /// <summary>
    /// Gallery annotations are keyed by a plain Guid, while camera annotations use a
    /// CameraInstanceId.
    /// </summary>
    public IMaybe<IAnnotationPresenter> GetGalleryAnnotationPresenter(Guid instanceId)
    {
        return _compositionService.GetGalleryAnnotationPresenter(instanceId);
    }

    /// <summary>
    /// Reads the same registry that RemoveErrandListPresenter and ClearErrandListPresenters change.
    /// </summary>
    public IMaybe<ISubTaskErrandListPresenter> GetErrandListPresenter(Guid errandListId)
    {
        return _compositionService.GetErrandListPresenter(errandListId);
    }
    
    public IWedgeScannerListener GetWedgeScannerListener()
    {
        return _compositionService.GetWedgeScannerListener();
    }

    public ISoundService GetSoundService()
    {
        return _compositionService.GetSoundService();
    }

    /// <summary>
    /// A new provider is built on each call from the settings store and the current settings; no
    /// instance is kept here.
    /// </summary>
    public IGridRowProvider CreateGridRowPerPageProvider()
    {
        return new GridRowProvider(_compositionService.GetSettingsStore(), _compositionService.GetSettings());
    }

    /// <summary>
    /// Built the same way as the grid-row provider, reading the same settings store and settings.
    /// </summary>
    public IUserStepExpandedProvider CreateUserStepExpandedProvider()
    {
        return new UserStepExpandedProvider(_compositionService.GetSettingsStore(), _compositionService.GetSettings());
    }

    public ILanguageService GetLanguageService()
    {
        return _compositionService.GetLanguageService();
    }

    /// <summary>
    /// Forwards to the composition service; this injector keeps no session flag of its own.
    /// </summary>
    public bool HasSession()
    {
        return _compositionService.HasSession();
    }

    /// <summary>
    /// Despite the Create prefix, this returns whatever theme manager the composition service
    /// supplies.
    /// </summary>
    public IThemeManager CreateThemeManager()
    {
        return _compositionService.GetThemeManager();
    }
}
