/*
 * Backs a profile screen. The client and script versions are fixed in the constructor, and no
 * initialize command runs at construction. The presenter calls Initialized with the user's
 * identity, which in turn starts OnStarted. The presenter then answers with Started, passing flags
 * for several organizations and environments. Log-out and change requests go to presenter
 * commands, and moves to the organization or environment selectors are raised as events.
 */
using ElbeRix.Framework.Util;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.ViewModels;

public class ProfileViewModel : ViewPresenterModel<IProfileView, IProfileViewPresenter>, IProfileView
{
    /// <summary>
    /// Kept alongside the base class's Presenter. Initialized uses this field, while the other
    /// actions use Presenter.
    /// </summary>
    private readonly IProfileViewPresenter _presenter;

    /// <summary>
    /// Fun.Nop is passed as the initialize delegate, so construction starts no presenter command.
    /// </summary>
    public ProfileViewModel(IProfileViewPresenter presenter, string clientVersion, string flowScriptVersion) : base(presenter, Fun.Nop)
    {
        _presenter = presenter;
        ClientVersion = clientVersion;
        FlowScriptVersion = flowScriptVersion;
    }

    public string UserInitials { get; private set; }

    public string UserName { get; private set; }
    public string Email { get; private set; }

    public bool HasSeveralOrganizations { get; private set; }

    public bool HasSeveralEnvironments { get; private set; }

    public bool LoadingEnvironments { get; private set; }

    public string FlowScriptVersion { get; }

    public string ClientVersion { get; }

    public void Logout()
    {
        Presenter.OnLogOut.Start();
    }

    public void ChangeOrganization()
    {
        Presenter.OnOrganizationChange.Start();
    }

    public void ChangeEnvironment()
    {
        Presenter.OnEnvironmentChange.Start();
    }
    
    public void Initialized(string userInitials, string userName, string email)
    {
        UserInitials = userInitials;
        UserName = userName;
        Email = email;

        // Starting OnStarted here makes the identity values set before Started can arrive.
        _presenter.OnStarted.Start();
    }

    public void Started(bool hasSeveralOrganizations, bool hasSeveralEnvironments)
    {
        // Only LoadingEnvironments is announced. The two flags are assigned before that
        // notification is raised.
        LoadingEnvironments = false;
        HasSeveralOrganizations = hasSeveralOrganizations;
        HasSeveralEnvironments = hasSeveralEnvironments;
        RaisePropertyChanged(nameof(LoadingEnvironments));
    }

    public event EventHandler? TransitionedToOrganizationSelectorView;

    public void TransitionToOrganizationSelector()
    {
        TransitionedToOrganizationSelectorView?.Invoke(this, EventArgs.Empty);
    }

    public event EventHandler<OrganizationId>? TransitionedToEnvironmentSelectorView;

    public void TransitionToEnvironmentSelector(OrganizationId organizationId)
    {
        TransitionedToEnvironmentSelectorView?.Invoke(this, organizationId);
    }
}
