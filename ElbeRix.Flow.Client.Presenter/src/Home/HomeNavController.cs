/*
 * Home navigation controller: its view shows the environment name and user initials, updates the
 * my-data badge from MyDataStatus flags, and asks about deep-link starts.
 */
using ElbeRix.Flow.Client.Presenter.DeepLink;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Home;

public interface IHomeNavControllerPresenter : IViewPresenter<IHomeNavControllerView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
}

public interface IHomeNavControllerView : IView
{
    void Initialize(string fullEnvironmentName, string userInitials);
    void UpdateMyDataStatus(MyDataStatus status);
    void StartWorkflowFromDeepLinkQuestion(DeepLinkEvent deepLinkEvent);
}
