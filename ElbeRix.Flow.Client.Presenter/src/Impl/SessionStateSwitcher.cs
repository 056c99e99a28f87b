using Client.Core;
using Client.Core.Login;
using Client.Core.Session;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// Moves the client between session states: signed in (tokens stored, no environment chosen yet),
/// working in an environment, signed out. Each environment opened and each sign-out runs the clean-up, so
/// nothing cached for the session before is met in the next.
/// </summary>
public class SessionStateSwitcher(ApplicationStateContainer applicationStateContainer, EnvironmentSelection environmentSelection, ICleanupService cleanupService) : ISessionStateSwitcher
{
    /// <summary>
    /// Stores the session of a sign-in; until an environment is chosen it names the first environment
    /// the user may use.
    /// </summary>
    public Task SignIn(TokenState tokenState, CustomerEnvironment firstEnvironment) =>
        applicationStateContainer.Begin(new SessionState(tokenState, firstEnvironment, null), false);

    /// <summary>
    /// Opens the environment with the tokens of the current session.
    /// </summary>
    public async Task SwitchTo(CustomerEnvironment environment)
    {
        var session = applicationStateContainer.GetSessionStateReader().Bind(reader => reader.GetState())
            .Otherwise(() => throw new InvalidOperationException("There is no session to switch the environment of."));
        await applicationStateContainer.Begin(session with { CustomerEnvironment = environment }, true);
        cleanupService.Clean();
        environmentSelection.Publish(environment);
    }

    public async Task SignOut()
    {
        await applicationStateContainer.End();
        cleanupService.Clean();
    }
}
