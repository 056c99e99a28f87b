using ElbeRix.Flow.Client.Presenter.Login;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

/// <summary>
/// The log-out under way, if any.
/// </summary>
public class LoggingOutState : ILoggingOutState
{
    private Task _logOut = Task.CompletedTask;

    public Task WhenLoggedOut() => _logOut;

    public Task Run(Func<Task> logOut) => _logOut = logOut();
}
