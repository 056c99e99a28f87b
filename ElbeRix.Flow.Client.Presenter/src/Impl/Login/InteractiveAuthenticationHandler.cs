using System.Security.Cryptography;
using System.Text;
using Client.Core.Authentication;
using Client.Core.Contract;
using Client.Core.Login;
using ElbeRix.Flow.Client.Presenter.Impl.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Network;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using IdentityModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;

namespace ElbeRix.Flow.Client.Presenter.Impl.Login;

/// <summary>
/// The client's side of a connector's sign-in (Client.Core's interactive authentication): a basic
/// contract asks the user for name and password in the dialog viewer's sign-in dialog; an OpenID or OAuth
/// contract, once the user agrees, opens the provider's page in the host's browser and hands back the
/// tokens (OpenID) or the code with its verifier (OAuth, which the server exchanges). Its outcome is told
/// as a toast; a failed sign-in asks whether to try again. The provider's page calls back at the host's callback
/// address, as the login's does.
/// </summary>
public sealed class InteractiveAuthenticationHandler(IDialogViewer dialogViewer, IToastViewer toastViewer,
    ITranslatedStringsResolver translatedStringsResolver, IAuthBrowserOpener authBrowserOpener, string callbackUrl) : IInteractiveAuthenticationHandler
{
    private IExternalAuthenticationStrings Strings => translatedStringsResolver.Resolve<IExternalAuthenticationStrings>();
    private IInteractiveAuthenticationStrings Prompts => translatedStringsResolver.Resolve<IInteractiveAuthenticationStrings>();

    public bool SupportsInteractiveAuthentication => true;

    public void PostSuccessMessage(string displayName) =>
        toastViewer.ShowToastMessage(string.Format(Strings.SignedIn, displayName), null, false, false);

    public void PostErrorMessage(string displayName) =>
        toastViewer.ShowToastMessage(string.Format(Strings.SignInFailed, displayName), null, true, true);

    public Task<bool> AskUserForRetry(string displayName, IMaybe<string> failure) =>
        Ask(string.Format(Strings.SignInFailed, displayName), failure.Otherwise(""), Strings.TryAgain);

    public Task<Result<InteractiveBaseAuthResult, string>> AuthenticateBasicAsync(BasicInteractiveAuthenticationContract contract)
    {
        var answer = new TaskCompletionSource<Result<InteractiveBaseAuthResult, string>>(TaskCreationOptions.RunContinuationsAsynchronously);
        var labels = translatedStringsResolver.Resolve<IBasicAuthenticationStrings>();
        dialogViewer.ShowBasicAuthenticationDialog(new BasicAuthDialogParameters(string.Format(Strings.Title, contract.GetDisplayName()), labels.UserName,
                labels.Password, Strings.SignIn, Prompts.Cancel, contract.UserName),
            (user, password) => answer.TrySetResult(new InteractiveBaseAuthResult(user, password)),
            () => answer.TrySetResult(Prompts.UserCanceledReauthentication));
        return answer.Task;
    }

    public async Task<Result<OpenIdAuthenticationResult, string>> AuthenticateOpenIdAsync(OpenIdInteractiveAuthenticationContract contract,
        bool skipUserConfirmation, IMaybe<string> loginHint)
    {
        if (!skipUserConfirmation && !await Confirm(contract))
            return Prompts.UserCanceledReauthentication;
        var client = new OidcClient(Options(contract));
        var state = await client.PrepareLoginAsync(Parameters(contract.ExtraQueryParameters, loginHint));
        var (response, error) = await OpenBrowser(state.StartUrl, contract.PrivateSession);
        if (response is null)
            return error!;
        var result = await client.ProcessResponseAsync(response, state);
        return result.IsError
            ? result.ErrorDescription ?? result.Error
            : new OpenIdAuthenticationResult(new AccessToken(result.AccessToken), new IdentityToken(result.IdentityToken),
                new RefreshToken(result.RefreshToken ?? ""), result.AccessTokenExpiration);
    }

    public async Task<Result<OpenIdAuthenticationResult, string>> RefreshOpenIdAsync(RefreshToken refreshToken, OpenIdInteractiveAuthenticationContract contract)
    {
        var result = await new OidcClient(Options(contract)).RefreshTokenAsync(refreshToken.Value);
        return result.IsError
            ? result.ErrorDescription ?? result.Error
            : new OpenIdAuthenticationResult(new AccessToken(result.AccessToken), new IdentityToken(result.IdentityToken ?? ""),
                new RefreshToken(result.RefreshToken ?? refreshToken.Value), result.AccessTokenExpiration);
    }

    /// <summary>
    /// The code of the provider's authorize endpoint (the authority's <c>/authorize</c>), with the PKCE
    /// verifier when the contract asks for PKCE.
    /// </summary>
    public async Task<Result<InteractiveOAuthResult, string>> AuthenticateOAuthAsync(OAuthInteractiveAuthenticationContract contract,
        bool skipUserConfirmation, IMaybe<string> loginHint)
    {
        if (!skipUserConfirmation && !await Confirm(contract))
            return Prompts.UserCanceledReauthentication;
        var verifier = contract.Pkce ? CryptoRandom.CreateUniqueId(32) : "";
        var url = new RequestUrl($"{contract.Authority.TrimEnd('/')}/authorize").CreateAuthorizeUrl(contract.ClientId, OidcConstants.ResponseTypes.Code,
            contract.Scopes, callbackUrl, CryptoRandom.CreateUniqueId(16),
            codeChallenge: contract.Pkce ? Base64Url.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) : null,
            codeChallengeMethod: contract.Pkce ? OidcConstants.CodeChallengeMethods.Sha256 : null, extra: Parameters(contract.ExtraQueryParameters, loginHint));
        var (response, error) = await OpenBrowser(url, contract.PrivateSession);
        if (response is null)
            return error!;
        var answer = new AuthorizeResponse(response);
        return answer.IsError || answer.Code is null
            ? answer.ErrorDescription ?? answer.Error ?? Strings.SignInFailed
            : new InteractiveOAuthResult(answer.Code, verifier, callbackUrl);
    }

    private Task<bool> Confirm(InteractiveAuthenticationContractBaseDto contract) =>
        Ask(string.Format(Strings.Title, contract.GetDisplayName()), string.Format(Strings.SignInRequested, contract.GetDisplayName()), Strings.SignIn);

    private Task<bool> Ask(string title, string message, string positiveText)
    {
        var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        dialogViewer.ShowQuestionDialog(title, message, true, positiveText, Prompts.Cancel, () => answer.TrySetResult(true), () => answer.TrySetResult(false));
        return answer.Task;
    }

    /// <summary>
    /// The authority's discovery checked as the contract says; the page calls back to the client's sign-in
    /// address, which the host's browser hands back (the handler opens the browser itself, so the client has
    /// none).
    /// </summary>
    private OidcClientOptions Options(OpenIdInteractiveAuthenticationContract contract)
    {
        var options = OptionsTransformer.ToOptions(new OidcConfiguration(contract.Authority, contract.ClientId, contract.Scopes, callbackUrl), null!);
        options.Policy.ValidateTokenIssuerName = contract.ValidateTokenIssuerName;
        options.Policy.Discovery.RequireHttps = contract.RequireHttps;
        options.Policy.Discovery.ValidateEndpoints = contract.ValidateEndpoints;
        options.Policy.Discovery.ValidateIssuerName = contract.ValidateIssuerName;
        options.Policy.Discovery.AdditionalEndpointBaseAddresses = contract.AdditionalEndpointBaseAddresses ?? [];
        return options;
    }

    private static Parameters Parameters(Dictionary<string, string>? extra, IMaybe<string> loginHint)
    {
        var parameters = new Parameters(extra ?? []);
        loginHint.IfSome(hint => parameters.Add(OidcConstants.AuthorizeRequest.LoginHint, hint));
        return parameters;
    }

    private async Task<(string? Response, string? Error)> OpenBrowser(string url, bool privateSession)
    {
        var answer = new BrowserAnswer(Prompts.UserCanceledReauthentication);
        await authBrowserOpener.OpenBrowser(url, privateSession, answer);
        return await answer.Result.Task;
    }

    /// <summary>
    /// The address the page called back with, or why the sign-in ended without one.
    /// </summary>
    private sealed class BrowserAnswer(string canceled) : IAuthenticationCallbackHandler
    {
        public TaskCompletionSource<(string? Response, string? Error)> Result { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void HandleAuthenticationResult(string response) => Result.TrySetResult((response, null));

        public void Cancel(IMaybe<string> error) => Result.TrySetResult((null, error.Otherwise(canceled)));
    }
}
