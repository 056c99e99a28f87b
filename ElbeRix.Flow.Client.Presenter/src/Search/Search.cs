/*
 * Presenter and view contracts of search. The view passes the search text with an optional package
 * id, app starts, inbox openings and contextual menu requests to the presenter. It is shown recent
 * apps first and then the results for the input. It moves to an execution, a navigable app or an
 * inbox, and shows busyness and menus meanwhile.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;

namespace ElbeRix.Flow.Client.Presenter.Search;

public interface ISearchViewPresenter : IViewPresenter<ISearchView>
{
    PresenterAction<string, ApplicationPackageId?> OnSearch { get; }
    PresenterAction<StartApplicationParameters> OnStartApplication { get; }
    PresenterAction<AppId> OnOpenInbox { get; }
    PresenterAction<SearchResultApp, AppArchitectureType> OnOpenContextualMenu { get; }
}

public interface ISearchView : IView
{
    void Initialize(IReadOnlyList<SearchResult> recentApplications);
    void SearchResult(IReadOnlyList<SearchResult> searchResults, string inputText);
    void TransitionToExecution(ExecutionId executionId);
    void TransitionToNavAppExecutionView(NavAppExecutionStartParameters startParameters);
    void TransitionToInboxView(InboxTransition inboxTransition);
    void RefreshItems();
    void SetBusyness(bool isBusy);
    void OpenContextualMenu(IContextualMenuPresenter presenter);
}
