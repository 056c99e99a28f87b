using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

/// <summary>
/// What the host's log-out invoker runs once it has shown the login view: the session ends and its
/// storage is cleared, while a sign-in waits for that to finish.
/// </summary>
public class LogOutSource(LoggingOutState loggingOutState, SessionStateSwitcher sessionStateSwitcher) : IAppSource
{
    public Task Logout() => loggingOutState.Run(sessionStateSwitcher.SignOut);
}
