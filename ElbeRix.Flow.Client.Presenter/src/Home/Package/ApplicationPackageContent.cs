/*
 * Contract between the view of one package's contents and its presenter. The view is initialized
 * with the package name and receives the package's apps and inboxes at Started. It is then
 * refreshed whole, or only one inbox's loading state changes. Actions on an app carry its AppId;
 * the contextual menu also carries the architecture type, and reload carries the package id.
 * Depending on the launch, the view moves to an execution, a navigable app's execution or an
 * inbox.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace ElbeRix.Flow.Client.Presenter.Home.Package;

public interface IApplicationPackageContentPresenter : IViewPresenter<IApplicationPackageContentView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
    PresenterAction<ApplicationPackageId> OnReload { get; }
    PresenterAction<AppId, AppArchitectureType> OnOpenContextualMenu { get; }
    PresenterAction<StartApplicationParameters> OnStartApplication { get; }
    PresenterAction<AppId> OnOpenInbox { get; }
    PresenterAction<AppId> OnRestartApplication { get; }
    PresenterAction<AppId> OnStopApplication { get; }
    PresenterAction<AppId> OnToggleFavorite { get; }
}

public interface IApplicationPackageContentView
{
    void UpdatePackage(ApplicationPackageContentCollection applicationPackageCollection);
    void Initialize(string packageName);
    void Started(ApplicationPackageContentCollection applicationPackageContentCollection, bool isLoadingInboxes);
    void TransitionToExecutionView(ExecutionId executionId);
    void TransitionToInboxView(InboxTransition inboxTransition);
    void TransitionToNavAppExecutionView(NavAppExecutionStartParameters startParameters);
    void OpenContextualMenu(IContextualMenuPresenter presenter);
    void RefreshItems(ApplicationPackageContentCollection applicationPackageContentCollection);
    void UpdateLoadingStateOfInbox(AppId appId, bool isLoadingInboxes);
    void SetBusyness(bool isBusy);
}
