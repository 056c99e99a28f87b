using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Login.Oidc;

/// <summary>
/// Where and as whom the client signs in through OpenID Connect.
/// </summary>
public record OidcConfiguration(string Authority, string ClientId, string Scope, string RedirectUri);

public record OidcLoginResult(string AccessToken, string RefreshToken, string IdentityToken, DateTimeOffset AccessTokenExpiration);

/// <summary>
/// Why a sign-in failed; whether the user cancelled it.
/// </summary>
public record OidcLoginFailure(string Message, bool IsUserCanceled);

/// <summary>
/// Runs an OpenID Connect sign-in.
/// </summary>
public interface IOidcLoginHandler
{
    Task<IEither<OidcLoginResult, OidcLoginFailure>> Authenticate(OidcConfiguration config);

    /// <summary>
    /// New tokens for the refresh token of a sign-in (the identity token stays when none comes), or
    /// None when the identity provider refuses it.
    /// </summary>
    Task<IMaybe<OidcLoginResult>> Refresh(OidcConfiguration config, OidcLoginResult signIn);
}

/// <summary>
/// Signs the user in again when the session has run out.
/// </summary>
public interface IReAuthenticator
{
}
