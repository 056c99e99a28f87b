/*
 * Backs the login screen. It stores the selected LoginInstallation, forwards login and port
 * changes to the presenter and turns the presenter's transition calls into events for the view
 * layer. The base gets Fun.Nop, so nothing starts until Login or ChangePort is called.
 */
using ElbeRix.Framework.Util;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.ViewModels;

public class LoginViewModel(ILoginViewPresenter presenter) : ViewPresenterModel<ILoginView, ILoginViewPresenter>(presenter, Fun.Nop), ILoginView
{
    /// <summary>
    /// Setting this raises no change notification.
    /// </summary>
    public LoginInstallation? LoginInstallation { get; set; }

    public event EventHandler? TransitionedToOrganizationSelectorView;


    public event EventHandler<OrganizationId>? TransitionedToEnvironmentSelector;

    public event EventHandler? TransitionedToHomeView;

    public void Login()
    {
        Presenter.OnLogin.Start();
    }

    public void ChangePort(LoginInstallation loginInstallation)
    {
        // The installation is stored before the presenter starts, so the model already holds the
        // new port when OnChangePort runs.
        LoginInstallation = loginInstallation;
        Presenter.OnChangePort.Start(loginInstallation);
    }

    public void Initialize(LoginInstallation loginInstallation)
    {
        // Only stores the installation; unlike ChangePort it does not notify the presenter.
        LoginInstallation = loginInstallation;
    }

    public void UpdateBusyness(bool busy)
    {
        SetLoadMaskBusyness(busy);
    }

    public void TransitionToOrganizationSelectorView()
    {
        TransitionedToOrganizationSelectorView?.Invoke(this, EventArgs.Empty);
    }

    public void TransitionToEnvironmentSelector(OrganizationId organizationId)
    {
        TransitionedToEnvironmentSelector?.Invoke(this, organizationId);
    }

    /// <summary>
    /// Explicit interface implementation, callable only through an ILoginView reference.
    /// </summary>
    void ILoginView.TransitionToHomeView()
    {
        TransitionedToHomeView?.Invoke(this, EventArgs.Empty);
    }
}
