/*
 * Presenter and view contracts of the profile. The view gets the user's initials, name and email,
 * then whether there are several organisations or environments. It moves to the matching selector,
 * with an organisation id for the environment selector.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Profile;

public interface IProfileViewPresenter : IViewPresenter<IProfileView>
{
    PresenterAction OnLogOut { get; }
    PresenterAction OnOrganizationChange { get; }
    PresenterAction OnEnvironmentChange { get; }
    PresenterAction OnStarted { get; }
}

public interface IProfileView
{
    void Initialized(string userInitials, string userName, string email);
    void Started(bool hasSeveralOrganizations, bool hasSeveralEnvironments);
    void TransitionToOrganizationSelector();
    void TransitionToEnvironmentSelector(OrganizationId organizationId);
}
