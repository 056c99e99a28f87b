namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Signs the user out of the host; the app source tells the host where the user came from.
/// </summary>
public interface ILogOutInvoker
{
    IStartableCommand OnLogOut { get; }
}

public interface IAppSource
{
    Task Logout();
}
