/*
 * Contract between the environment-selection view and its presenter. The presenter exposes actions
 * for initialising, searching, choosing an environment and logging out. The view takes the list,
 * search hits with their query, and a loading flag, and moves on to organisation selection or
 * home.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Env;

public interface IEnvironmentViewPresenter : IViewPresenter<IEnvironmentView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnSearch { get; }
    PresenterAction<EnvironmentId> OnEnvironmentSelected { get; }
    PresenterAction OnLogOut { get; }
}

public interface IEnvironmentView : IView
{
    void Initialize(EnvironmentCollection environmentCollection);
    void TransitionToOrganizationSelectorView();
    void TransitionToHomeView();
    void UpdateLoadingStatus(bool loading);
    void SearchResults(EnvironmentCollection environmentCollection, string text);
}
