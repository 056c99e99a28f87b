/*
 * The login presenter offers a login action and an action that takes a new installation. Its view
 * shows busyness and moves on to choosing an organisation or an environment, or to home.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Login;

public interface ILoginViewPresenter : IViewPresenter<ILoginView>
{
    PresenterAction OnLogin { get; }
    PresenterAction<LoginInstallation> OnChangePort { get; }
}

public interface ILoginView
{
    void Initialize(LoginInstallation loginInstallation);
    void UpdateBusyness(bool busy);
    void TransitionToOrganizationSelectorView();
    void TransitionToEnvironmentSelector(OrganizationId organizationId);
    void TransitionToHomeView();
}
