/*
 * Contract between the home screen's presenter and view. Initialization says whether it runs for
 * the first time or again. Actions carry the app or inbox they concern; a diagnostic start instead
 * carries a version reference. The view is initialized with packages, favourites and the
 * organization logo, then updated as inboxes load or the logo changes. Depending on the launch, it
 * moves to an execution, a navigable app's execution or an inbox.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Org;

namespace ElbeRix.Flow.Client.Presenter.Home;

public interface IHomeViewPresenter : IViewPresenter<IHomeView>
{
    PresenterAction<InitializationMode> OnInitialize { get; }
    PresenterAction OnReload { get; }
    PresenterAction<FavoriteApp> OnOpenContextualMenu { get; }
    PresenterAction<StartApplicationParameters> OnStartApplication { get; }
    PresenterAction<AppId> OnOpenInbox { get; }
    PresenterAction<AppId> OnOpenInboxInDiagnosticMode { get; }
    PresenterAction<StartApplicationInDiagnosticModeParameter> OnStartApplicationInDiagnosticMode { get; }
}

public interface IHomeView : IView
{
    void Initialize(ApplicationPackageCollection appPackageCollection, FavorizedAppsCollection favorizedAppsCollection, OrganizationLogoSource organizationLogoSource, bool isInboxLoading, bool isLogoLoadingComplete);
    void UpdatePackages(ApplicationPackageCollection applicationPackageCollection, FavorizedAppsCollection favorizedAppsCollection);
    void TransitionToExecutionView(ExecutionId executionId);
    void TransitionToNavAppExecutionView(NavAppExecutionStartParameters startParameters);
    void TransitionToInboxView(InboxTransition inboxTransition);
    void OpenContextualMenu(IContextualMenuPresenter presenter);
    /// <summary>
    /// Tells the view whether any inbox is still loading, the same fact passed as isInboxLoading at
    /// Initialize.
    /// </summary>
    void OnInboxStatusChanged(bool isAnyInboxStillLoading);
    void OnLogoChanged(OrganizationLogoSource organizationLogoSource, bool hasDownloadedComplete);
    void RefreshItems(FavorizedAppsCollection queristFavoriteApps);
    void SetBusyness(bool isBusy);
}
