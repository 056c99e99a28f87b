using Client.Core;
using Client.Core.Login;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Login;

/// <summary>
/// Signs the user in to an organisation.
/// </summary>
public interface ILoginService
{
    /// <summary>
    /// The tokens of the sign-in, or why it failed.
    /// </summary>
    Task<IEither<TokenState, OidcLoginFailure>> Login();

    /// <summary>
    /// The tokens of the sign-in renewed through its refresh token, or None when that is refused.
    /// </summary>
    Task<IMaybe<TokenState>> Refresh(TokenState tokenState);
}

/// <summary>
/// What the login view remembers between sign-ins: the organisations and environments the last
/// sign-in found.
/// </summary>
public interface ILoginStateMemory
{
    void Remember(IReadOnlyCollection<CustomerEnvironment> environments);
    IReadOnlyCollection<CustomerEnvironment> GetEnvironments();
}

/// <summary>
/// Whether a log-out is under way.
/// </summary>
public interface ILoggingOutState
{
    /// <summary>
    /// Ends when no log-out is under way.
    /// </summary>
    Task WhenLoggedOut();
}

/// <summary>
/// The state of the session's tokens.
/// </summary>
public interface ITokenStateProvider
{
    IMaybe<TokenState> GetTokenState();
}
