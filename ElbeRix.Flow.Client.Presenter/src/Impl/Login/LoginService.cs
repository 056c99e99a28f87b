/*
 * Runs the OpenID Connect sign-in and refresh through the login handler, using the configuration
 * read at the moment of each call. It turns the handler's results into the TokenState that
 * Client.Core reads. Login passes a failure through unchanged. Refresh yields nothing when the
 * handler does.
 */
using Client.Core;
using Client.Core.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

/// <summary>
/// Signs in to the installation through OpenID Connect and gives the tokens as the token state that
/// Client.Core reads from the session.
/// </summary>
public class LoginService(OidcConfigurationProvider oidcConfigurationProvider, IOidcLoginHandler oidcLoginHandler, Installation installation) : ILoginService
{
    public async Task<IEither<TokenState, OidcLoginFailure>> Login() =>
        (await oidcLoginHandler.Authenticate(oidcConfigurationProvider.Get())).Match<IEither<TokenState, OidcLoginFailure>>(
            result => new Either<TokenState, OidcLoginFailure>(ToTokenState(result, installation)),
            failure => new Either<TokenState, OidcLoginFailure>(failure));

    /// <summary>
    /// The stored tokens are turned back into the handler's login result. The renewed state keeps
    /// the installation of the old state, not the service's current one.
    /// </summary>
    public async Task<IMaybe<TokenState>> Refresh(TokenState tokenState) =>
        (await oidcLoginHandler.Refresh(oidcConfigurationProvider.Get(), new OidcLoginResult(tokenState.AccessToken.Value,
            tokenState.RefreshToken.Value, tokenState.IdentityToken.Value, tokenState.ExpirationDate)))
        .Select(result => ToTokenState(result, tokenState.Installation));

    private static TokenState ToTokenState(OidcLoginResult result, Installation installation) =>
        new(installation, new AccessToken(result.AccessToken), new RefreshToken(result.RefreshToken), new IdentityToken(result.IdentityToken),
            result.AccessTokenExpiration);
}
