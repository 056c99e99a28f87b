namespace ElbeRix.Flow.Client.Presenter.Login;

/// <summary>
/// Signs the user in to an organisation.
/// </summary>
public interface ILoginService;

/// <summary>
/// What the login view remembers between sign-ins.
/// </summary>
public interface ILoginStateMemory;

/// <summary>
/// Whether a log-out is under way.
/// </summary>
public interface ILoggingOutState;

/// <summary>
/// The state of the session's tokens.
/// </summary>
public interface ITokenStateProvider;
