/*
 * Runs the OpenID Connect sign-in and refresh with a client that the factory builds for each call.
 * Each call also gets a new OpenerBrowser, which opens the host's browser and waits for the
 * callback handler's answer. A login error becomes a failure, marked as a user cancel when the
 * client reports UserCancel. A refused refresh gives nothing.
 */
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Framework.Util;
using IdentityModel.OidcClient.Browser;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;

/// <summary>
/// Signs in through the host's browser: the sign-in page opens there, and the address it calls back
/// with is redeemed for the tokens.
/// </summary>
public class OidcLoginHandler(OidcClientFactory oidcClientFactory, IAuthBrowserOpener authBrowserOpener) : IOidcLoginHandler
{
    public async Task<IEither<OidcLoginResult, OidcLoginFailure>> Authenticate(OidcConfiguration config)
    {
        var result = await oidcClientFactory.Create(config, new OpenerBrowser(authBrowserOpener)).LoginAsync();
        // The failure counts as cancelled only when the error text equals "UserCancel", the name
        // of that browser result type, which a Cancel without a message produces.
        if (result.IsError)
            return new Either<OidcLoginResult, OidcLoginFailure>(new OidcLoginFailure(
                result.ErrorDescription ?? result.Error, result.Error == BrowserResultType.UserCancel.ToString()));
        return new Either<OidcLoginResult, OidcLoginFailure>(new OidcLoginResult(
            result.AccessToken, result.RefreshToken, result.IdentityToken, result.AccessTokenExpiration));
    }

    public async Task<IMaybe<OidcLoginResult>> Refresh(OidcConfiguration config, OidcLoginResult signIn)
    {
        var result = await oidcClientFactory.Create(config, new OpenerBrowser(authBrowserOpener)).RefreshTokenAsync(signIn.RefreshToken);
        // A refresh response may leave out the refresh or identity token; the ones sent in are
        // kept in that case.
        return result.IsError
            ? Actually.No<OidcLoginResult>()
            : new OidcLoginResult(result.AccessToken, result.RefreshToken ?? signIn.RefreshToken, result.IdentityToken ?? signIn.IdentityToken,
                result.AccessTokenExpiration).ToSome();
    }

    /// <summary>
    /// The OpenID Connect client's browser over the host's opener.
    /// </summary>
    private sealed class OpenerBrowser(IAuthBrowserOpener opener) : IBrowser, IAuthenticationCallbackHandler
    {
        /// <summary>
        /// Set once, by whichever of the callback or Cancel comes first; TrySetResult ignores any
        /// later answer. Each call makes a new browser, so the source is never reused.
        /// </summary>
        private readonly TaskCompletionSource<BrowserResult> _result = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // Always asks for a normal, not private, session. This await covers only the opening;
            // the answer arrives later through this object's callbacks.
            await opener.OpenBrowser(options.StartUrl, false, this);
            // Cancelling the token ends the wait but leaves the result unset.
            return await _result.Task.WaitAsync(cancellationToken);
        }

        public void HandleAuthenticationResult(string response) =>
            _result.TrySetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = response });

        /// <summary>
        /// A Cancel with a message becomes UnknownError carrying that message; a Cancel without one
        /// becomes UserCancel, which Authenticate reports as a user cancel.
        /// </summary>
        public void Cancel(IMaybe<string> error) => _result.TrySetResult(error.Match(
            message => new BrowserResult { ResultType = BrowserResultType.UnknownError, Error = message },
            () => new BrowserResult { ResultType = BrowserResultType.UserCancel }));
    }
}
