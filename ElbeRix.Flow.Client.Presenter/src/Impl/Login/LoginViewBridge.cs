/*
 * Connects the login view to sign-in and session state. Login runs the sign-in inside the
 * exception catcher, with the failure message factory handed in for anything thrown. A cancelled
 * sign-in keeps the view where it is. Any other failure, and an account without environments, is
 * thrown as a FailureMessageException. On success the environments are remembered and the session
 * is signed in with the first one. The number of environments and organisations then picks the
 * next view.
 */
using Client.Core;
using Client.Core.Login;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

public interface ILoginViewQuerist
{
    LoginInstallation GetInstallation();
}

public interface ILoginViewMutator
{
    /// <summary>
    /// Signs in and stores the session; the answer says which view comes next.
    /// </summary>
    Task<LoginTransition> Login();

    void ChangeInstallation(LoginInstallation installation);
}

/// <summary>
/// Where a sign-in leads: nowhere (the user cancelled it), home (the user has one environment), the
/// environments of the user's one organisation, or the organisations.
/// </summary>
public abstract record LoginTransition
{
    public sealed record Stay : LoginTransition;
    public sealed record ToHome : LoginTransition;
    public sealed record ToEnvironments(OrganizationId Organization) : LoginTransition;
    public sealed record ToOrganizations : LoginTransition;
}

public class LoginViewBridge(
    IExceptionCatcher exceptionCatcher,
    SessionStateSwitcher sessionStateSwitcher,
    ILoginService loginService,
    ILoginStateMemory loginStateMemory,
    ICustomerEnvironmentsProvider customerEnvironmentsProvider,
    IInstallationSelection installationSelection,
    FailureMessageFactory failureMessageFactory,
    ITranslatedStringsResolver translatedStringsResolver) : ILoginViewQuerist, ILoginViewMutator
{
    public LoginInstallation GetInstallation() => installationSelection.GetInstallation();

    public void ChangeInstallation(LoginInstallation installation) => installationSelection.SetInstallation(installation);

    public Task<LoginTransition> Login() => exceptionCatcher.Catch(SignIn, failureMessageFactory.Create);

    private async Task<LoginTransition> SignIn() =>
        await (await loginService.Login()).Match(Open, failure => Task.FromResult(Refuse(failure)));

    /// <summary>
    /// Only a cancel by the user ends quietly; every other failure is thrown with its message
    /// placed in the translated SignInFailed text.
    /// </summary>
    private LoginTransition Refuse(OidcLoginFailure failure) => failure.IsUserCanceled
        ? new LoginTransition.Stay()
        : throw new FailureMessageException(string.Format(translatedStringsResolver.Resolve<ILoginStrings>().SignInFailed, failure.Message));

    private async Task<LoginTransition> Open(TokenState tokenState)
    {
        // No cancellation is possible once the tokens are in hand; the lookup runs to completion.
        var environments = await customerEnvironmentsProvider.GetEnvironments(tokenState, CancellationToken.None);
        if (environments.Count == 0)
            throw new FailureMessageException(translatedStringsResolver.Resolve<ILoginStrings>().NoEnvironments);
        loginStateMemory.Remember(environments);
        // The session is signed in before the next view is chosen, so a user who still has to pick
        // an environment already has a session.
        await sessionStateSwitcher.SignIn(tokenState, environments.First());
        // Example: three environments in two organisations give ToOrganizations; three in one
        // organisation give ToEnvironments of that organisation; a single environment is switched
        // to and goes home.
        var organizations = environments.Select(environment => environment.Organization).Distinct().ToList();
        if (environments.Count == 1)
        {
            await sessionStateSwitcher.SwitchTo(environments.First());
            return new LoginTransition.ToHome();
        }
        return organizations.Count == 1 ? new LoginTransition.ToEnvironments(organizations[0]) : new LoginTransition.ToOrganizations();
    }
}
