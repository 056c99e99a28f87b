/*
 * Contract between an inbox's presenter and view. The view gets its title and icon first. At
 * Started it receives the saved view state, an InboxSorter, the tasks, which days have tasks, an
 * optional error and the loading and expired-data flags. UpdateState later refreshes that list,
 * and starting a task moves to the execution view.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Home.Inboxes;

public interface IInboxViewPresenter : IViewPresenter<IInboxView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<bool> OnStarted { get; }
    PresenterAction OnReload { get; }
    PresenterAction OnQuit { get; }
    PresenterAction<InboxTask> OnStartItem { get; }
    PresenterAction<InboxViewState> OnChangeViewState { get; }
}

public interface IInboxView : IView
{
    void Initialize(string inboxTitle, string icon);
    void Started(IInboxSavedStateProvider viewStateProvider, InboxSorter inboxSorter, IReadOnlyList<InboxTask> tasks, ITaskCalendarInfo taskCalendarInfo, IMaybe<string> errorMessage, bool hasExpiredData, bool isLoading);
    void UpdateExpiredDataStatus(bool hasExpiredData);
    void UpdateState(IReadOnlyList<InboxTask> tasks, ITaskCalendarInfo taskCalendarInfo, IMaybe<string> errorMessage, bool isLoading);
    void TransitionToExecutionView(AppVersionReference versionReference, ExecutionId executionId);
    void CloseInbox();
    void UpdateLaunchingTaskState(bool isLaunching);
}
