/*
 * Declares the access point through which views obtain presenters, view models, translated string
 * sets and shared services. Lookups keyed by an instance, row or list id return IMaybe, so the
 * caller must handle the case where nothing comes back for that id. String sets come in two forms:
 * the interface itself, or wrapped in SingleTranslationResolver. Session state and initialization
 * state are separate queries. ProcessWebLink is the only asynchronous member.
 */
using Client.Glossary;
using Client.Shared.Composition;
using Client.ViewModels;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Misc;
using Microsoft.Extensions.DependencyInjection;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.EnvironmentInfo;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Link;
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
using ElbeRix.Flow.Engine;
using ElbeRix.Framework.Util;
using System;
using System.Threading.Tasks;
using IHomeNavControllerPresenter = ElbeRix.Flow.Client.Presenter.Home.IHomeNavControllerPresenter;

namespace Client.Web.Component.Shared.Composition;

/// <summary>
/// This interface provides view presenter instances to the views.
/// </summary>
public interface IViewInjector
{
	/// <summary>
	/// States if a session is active.
	/// </summary>
	bool HasSession();

	/// <summary>
	/// Exposes the composition service, typed with the Blazor storage resolver, for callers that
	/// need it directly.
	/// </summary>
	CompositionService<BlazorStorageResolver> GetCompositionService();

	/// <summary>
	/// Checks if instance is initialized. This can be either when a session is given e.g. restored on startup
	/// of when environment configuration is active (e.g. org. url set)
	/// </summary>
	bool IsInitialized();

	/// <summary>
	/// Presenter factories for the main views. Some take a key, such as an inbox transition, an app
	/// id or an execution id, that selects the content they present.
	/// </summary>
	ILoginViewPresenter CreateLoginViewPresenter();
	IOrganizationViewPresenter CreateOrganizationViewPresenter();
	IHomeNavControllerPresenter CreateHomeNavViewPresenter();
	IHomeViewPresenter GetHomeViewPresenter();
	IExecutionViewPresenter CreateExecutionViewPresenter();
	IInboxViewPresenter CreateInboxViewPresenter(InboxTransition transition);
	IProfileViewPresenter CreateProfileViewPresenter();
	ISearchViewPresenter CreateSearchViewPresenter();
	ILocalDataViewPresenter CreateLocalDataViewPresenter();
	IMyDataViewPresenter CreateMyDataViewPresenter();
	ILocalDataContentViewPresenter OfflineDataContentViewPresenter(AppId appId);
	ISyncWorkViewPresenter CreateSyncWorkViewPresenter();
	ISyncWorkContentViewPresenter SyncWorkContentViewPresenter(ExecutionId executionId);
	/// <summary>
	/// Lookups for presenters bound to a grid row, a list selection, a signature, an errand list or
	/// an annotation instance. An empty IMaybe has to be handled by the caller.
	/// </summary>
	IMaybe<IGridDetailPresenter> GetGridDetailPresenter(GridRowId gridRowId);
	IMaybe<IListSelectionListPresenter> GetListPresenter(ListSelectionInstanceId instanceId);
	IMaybe<ISignatureFullscreenPresenter> GetSignaturePresenter(SignatureInstanceId instanceId);
	IMaybe<ISubTaskErrandListPresenter> GetErrandListPresenter(Guid errandListId);
	/// <summary>
	/// Camera and gallery annotations share IAnnotationPresenter but use different keys: a
	/// CameraInstanceId for the camera and a plain Guid for the gallery.
	/// </summary>
	IMaybe<IAnnotationPresenter> GetCameraAnnotationPresenter(CameraInstanceId instanceId);
	IMaybe<IAnnotationPresenter> GetGalleryAnnotationPresenter(Guid instanceId);
	IEnvironmentViewPresenter GetEnvironmentViewPresenter(OrganizationId organizationId);
	IApplicationPackageContentPresenter GetApplicationPackageContentViewPresenter(ApplicationPackageId id);

	INavAppExecutionViewPresenter GetNavAppExecutionViewPresenter(
		NavAppExecutionStartParameters startParameters);

	/// <summary>
	/// Counterpart to GetErrandListPresenter, keyed by the same Guid.
	/// </summary>
	void RemoveErrandListPresenter(Guid errandListId);
	void SetExecutionStartInfo(ExecutionStartInfo executionStartInfo);
	/// <summary>
	/// Returns a Task, unlike every other member here, so callers must await the link processing.
	/// </summary>
	Task ProcessWebLink(WindowsDesignerLegacyDiagnosticLink webLink);
	void CheckRegularAuthState();
	ProfileViewModel CreateProfileViewModel();
	SettingsViewModel CreateSettingsViewModel();
	ScriptViewModel CreateScriptViewModel(DiagnosticStartInfo startInfo);

	//string based view presenters
	IEnvironmentViewStrings CreateEnvironmentViewStrings();
	/// <summary>
	/// Each of these returns the string set interface for one view or control.
	/// </summary>
	IFilePreviewStrings CreateFilePreviewStrings();
	IGridStrings CreateGridStrings();
	IHomeViewStrings CreateHomeViewStrings();
	/// <summary>
	/// Returns IMyDataStrings under an offline name, as CreateSingleOfflineStrings does in the
	/// wrapped form.
	/// </summary>
	IMyDataStrings CreateOfflineStrings();
	IInboxStrings CreateInboxStrings();
	IExecutionStrings CreateExecutionStrings();
	IDialogStrings CreateDialogStrings();
	IDatePickerStrings CreateDatePickerStrings();
	IHomeNavControllerStrings CreateHomeNavControllerStrings();
	ISearchViewStrings CreateSearchViewStrings();
	/// <summary>
	/// Returns the same IExecutionStrings type as CreateExecutionStrings.
	/// </summary>
	IExecutionStrings CreateExecutionViewStrings();
	IProfileViewStrings CreateProfileViewStrings();
	ISignatureStrings CreateSignatureStrings();
	ICameraStrings CreateCameraStrings();
	IDiagnosticPanelStrings CreateDiagnosticStrings();
	IUnsupportedControlStrings CreateUnsupportedStrings();
	IUserStepStrings CreateUserStepStrings();
	IContextualMenuStrings CreateContextualMenuStrings();
	/// <summary>
	/// Returns IKeyboardShortcutsViewStrings under an environment-info name, and
	/// CreateSingleEnvironmentInfoViewStrings has the same pairing.
	/// </summary>
	IKeyboardShortcutsViewStrings CreateEnvironmentInfoViewStrings();
	IOrganizationViewStrings CreateOrganizationViewStrings();
	IApplicationStrings CreateApplicationStrings();
	IApplicationLinkStrings CreateApplicationLinkStrings();

	/// <summary>
	/// These are string sets wrapped in SingleTranslationResolver. Several interfaces, such as
	/// IHomeViewStrings, ISearchViewStrings and ISignatureStrings, are offered both this way and
	/// unwrapped.
	/// </summary>
	SingleTranslationResolver<IHomeViewStrings> CreateSingleHomeViewStrings();

	SingleTranslationResolver<INavAppExecutionViewStrings> CreateSingleNavAppViewStrings();

	SingleTranslationResolver<IDateTimeStrings>
		CreateDateTimeStrings();

	SingleTranslationResolver<IProfileViewStrings> CreateSingleProfileViewStrings();
	SingleTranslationResolver<IContextualMenuStrings>
		CreateSingleContextualMenuStrings();

	SingleTranslationResolver<ISearchViewStrings> CreateSingleSearchViewStrings();
	SingleTranslationResolver<IMyDataStrings> CreateSingleOfflineStrings();
	/// <summary>
	/// ISettingsStrings is offered only in the wrapped form, despite the member name lacking
	/// Single.
	/// </summary>
	SingleTranslationResolver<ISettingsStrings> CreateSettingsViewStrings();
	SingleTranslationResolver<ISignatureStrings> CreateSingleSignatureStrings();
	SingleTranslationResolver<IKeyboardShortcutsViewStrings> CreateSingleEnvironmentInfoViewStrings();
	SingleTranslationResolver<ISyncWorkContextualMenuStrings> CreateSyncWorkContextualMenuStrings();
	/// <summary>
	/// Getters for shared services and providers. GetEnvironmentSelector returns the concrete
	/// EnvironmentSelection class rather than an interface.
	/// </summary>
	ISettings GetSettings();
	IWedgeScannerListener GetWedgeScannerListener();
	ISoundService GetSoundService();
	IGridRowProvider CreateGridRowPerPageProvider();
	IUserStepExpandedProvider CreateUserStepExpandedProvider();
	IDiagnosticConnectionPresenter GetDiagnosticConnectionPresenter();
	ILinkWriter GetLinkWriter();
	IInstallationSelection GetInstallationSelection();
	EnvironmentSelection GetEnvironmentSelector();

	/// <summary>
	/// Theme related service
	/// </summary>
	IThemeManager CreateThemeManager();
	/// <summary>
	/// Obtained with Get, like the other shared services.
	/// </summary>
	ILanguageService GetLanguageService();
}
