/*
 * Runs interactive sign-in and token refresh for one authentication configuration, picking an
 * OpenID, OAuth or basic flow from the runtime type of the contract. Each public entry hands its
 * work to the state manager as a factory under the configuration id, and the factory posts a
 * success or error message through the handler when the flow ends. A flow prompts the user through
 * the handler, turns the outcome into a token state and stores it through the writer. OAuth codes
 * and OAuth refresh tokens first go through the token exchange service. Internally each step
 * reports IMaybe<string>, where None means success and Some carries the failure text, and a failed
 * interactive attempt repeats while the handler's retry prompt returns true.
 */
using Client.Core.Contract;
using Client.Core.Login;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using System.Text;
using static ElbeRix.Framework.ProgrammerSanityException;

namespace Client.Core.Authentication;

public class InteractiveAuthenticationService : IInteractiveAuthenticationService
{
    /// <summary>
    /// The writer stores and removes token state and the reader reads it back; both are keyed by
    /// configuration id.
    /// </summary>
    private readonly IInteractiveAuthenticationWriter _writer;
    private readonly IInteractiveAuthenticationReader _reader;
    private readonly ILoginHintProvider _loginHintProvider;
    private readonly IInteractiveAuthenticationHandler _handler;
    /// <summary>
    /// Encrypts access tokens with the contract's public key before storage: always for basic
    /// credentials, for OpenID only when a key is present, and never for OAuth.
    /// </summary>
    private readonly IInteractiveEncryptionService _interactiveEncryptionService;
    private readonly IInteractiveAuthenticationStateManager _interactiveAuthenticationStateManager;
    /// <summary>
    /// Server calls for OAuth code exchange and OAuth refresh; OpenID refresh goes through the
    /// handler instead.
    /// </summary>
    private readonly ITokenExchangeService _tokenExchangeService;

    public InteractiveAuthenticationService(IInteractiveAuthenticationWriter writer,
        IInteractiveAuthenticationReader reader,
        ILoginHintProvider loginHintProvider,
        IInteractiveAuthenticationHandler handler,
        IInteractiveEncryptionService interactiveEncryptionService,
        IInteractiveAuthenticationStateManager interactiveAuthenticationStateManager,
        ITokenExchangeService tokenExchangeService)
    {
        _writer = writer;
        _reader = reader;
        _loginHintProvider = loginHintProvider;
        _handler = handler;
        _interactiveEncryptionService = interactiveEncryptionService;
        _interactiveAuthenticationStateManager = interactiveAuthenticationStateManager;
        _tokenExchangeService = tokenExchangeService;
    }

    public bool SupportsInteractiveAuthentication => _handler.SupportsInteractiveAuthentication;

    public async Task<InteractiveAuthenticationResponse> AuthenticateAsync(AuthenticationConfigurationId configurationId,
        InteractiveAuthenticationContractBaseDto contract,
        CancellationToken cancellationToken)
    {
        // The message is posted inside the factory, after the flow finishes, using the display
        // name of the contract that was passed in.
        return await _interactiveAuthenticationStateManager.GetOrAddPendingAuthentication(configurationId, async () =>
        {
            var result = await AuthenticateAsyncInternal(configurationId, contract, cancellationToken);

            if (result.IsSuccess(out _))
                _handler.PostSuccessMessage(contract.GetDisplayName());
            else
                _handler.PostErrorMessage(contract.GetDisplayName());

            return result;
        });
    }
    
    private async Task<InteractiveAuthenticationResponse> AuthenticateAsyncInternal(AuthenticationConfigurationId configurationId,
        InteractiveAuthenticationContractBaseDto contract,
        CancellationToken cancellationToken)
    {
        if (contract is OpenIdInteractiveAuthenticationContract openIdContract)
        {
            // Select turns Some(message) into Failure(message), and a None result falls through to
            // Otherwise and yields Success. The first attempt passes false, so the user's
            // confirmation is not skipped.
            return (await AuthenticateOpenId(configurationId, openIdContract, false))
                .Select(InteractiveAuthenticationResponse.Failure)
                .Otherwise(InteractiveAuthenticationResponse.Success);
        }

        if (contract is OAuthInteractiveAuthenticationContract oAuthContract)
        {
            return (await AuthenticateOAuth(configurationId, oAuthContract, false, cancellationToken))
                .Select(InteractiveAuthenticationResponse.Failure)
                .Otherwise(InteractiveAuthenticationResponse.Success);
        }

        if (contract is BasicInteractiveAuthenticationContract basicContract)
        {
            // Basic takes no cancellation token and no confirmation flag; its retry loop lives in
            // AuthenticateBasic.
            return (await AuthenticateBasic(configurationId, basicContract))
                .Select(InteractiveAuthenticationResponse.Failure)
                .Otherwise(InteractiveAuthenticationResponse.Success);
        }
        
        // Reached for a null contract or for any other subtype; the message tells the two cases
        // apart.
        throw new ProgrammerSanityException(contract == null
            ? "Missing contract, unable to authenticate against the external system."
            : $"Unknown {contract.GetType()} type, unable to authenticate against the external system."
        );
    }

    public async Task<InteractiveAuthenticationResponse> RefreshAuthenticationAsync(AuthenticationConfigurationId configurationId,
        bool useRefreshToken,
        CancellationToken cancellationToken)
    {
        return await _interactiveAuthenticationStateManager.GetOrAddPendingAuthentication(configurationId, async () =>
        {
            // The name is read before the refresh runs because a failed refresh removes the stored
            // state, after which this lookup could not find the contract.
            var displayName = await GetAuthTokenDisplayName(configurationId);
            var result = await RefreshAuthenticationAsyncInternal(configurationId, useRefreshToken, cancellationToken);

            if (result.IsSuccess(out _))
                _handler.PostSuccessMessage(displayName);
            else
                _handler.PostErrorMessage(displayName);

            return result;
        });
    }

    /// <summary>
    /// Needs stored token state: without it the result is a failure message. A stored contract that
    /// is neither OpenID nor OAuth, such as a basic one, throws instead of re-prompting.
    /// </summary>
    private async Task<InteractiveAuthenticationResponse> RefreshAuthenticationAsyncInternal(AuthenticationConfigurationId configurationId,
        bool useRefreshToken,
        CancellationToken cancellationToken)
    {
        var tokenState = await _reader.GetTokenState(configurationId);
        if (tokenState == null)
        {
            return InteractiveAuthenticationResponse.Failure("Previous connector state is missing");
        }

        if (tokenState.Contract is OpenIdInteractiveAuthenticationContract openIdContract)
        {
            return await OpenIdRefreshAsync(tokenState, configurationId, useRefreshToken, openIdContract, cancellationToken);
        }

        if (tokenState.Contract is OAuthInteractiveAuthenticationContract oauthContract)
        {
            return await OAuthRefreshAsync(tokenState, configurationId, useRefreshToken, oauthContract, cancellationToken);
        }

        throw new ProgrammerSanityException("Unknown state, failed to refresh or re-authenticate the user.");
    }

    private async Task<InteractiveAuthenticationResponse> OpenIdRefreshAsync(AuthenticationTokenState? tokenState,
        AuthenticationConfigurationId configurationId,
        bool useRefreshToken,
        OpenIdInteractiveAuthenticationContract openIdContract,
        CancellationToken cancellationToken)
    {
        // Skipping refresh, whether the caller asks for it or a blank refresh token forces it,
        // goes straight to a full interactive sign-in with the stored contract.
        if (!useRefreshToken || String.IsNullOrWhiteSpace(tokenState.RefreshToken.Value))
        {
            return await AuthenticateAsyncInternal(configurationId, openIdContract, cancellationToken);
        }

        // PerformRefreshOpenId returns None only after the new tokens are already stored.
        if ((await PerformRefreshOpenId(tokenState.RefreshToken, configurationId, openIdContract)).IsNone(out _))
        {
            // Refresh was successful, can simply return
            return InteractiveAuthenticationResponse.Success();
        }

        // The old state is deleted before the fallback, so a declined or failed sign-in leaves no
        // stale tokens stored.
        await _writer.RemoveAuthenticationTokenState(configurationId);
        return await AuthenticateAsyncInternal(configurationId, openIdContract, cancellationToken);
    }

    private async Task<InteractiveAuthenticationResponse> OAuthRefreshAsync(AuthenticationTokenState? tokenState,
        AuthenticationConfigurationId configurationId,
        bool useRefreshToken,
        OAuthInteractiveAuthenticationContract oauthContract,
        CancellationToken cancellationToken)
    {
        // Same decision as the OpenID path; only the refresh call differs.
        if (!useRefreshToken || String.IsNullOrWhiteSpace(tokenState.RefreshToken.Value))
        {
            return await AuthenticateAsyncInternal(configurationId, oauthContract, cancellationToken);
        }

        // The refresh goes through the token exchange service and passes the cancellation token
        // on.
        if ((await PerformRefreshOAuth(tokenState.RefreshToken, configurationId, oauthContract, cancellationToken)).IsNone(out _))
        {
            // Refresh was successful, can simply return
            return InteractiveAuthenticationResponse.Success();
        }

        await _writer.RemoveAuthenticationTokenState(configurationId);
        return await AuthenticateAsyncInternal(configurationId, oauthContract, cancellationToken);
    }

    public async ValueTask InvalidateAuthenticationAsync(AuthenticationConfigurationId configurationId, bool promptError)
    {
        // Fetched first because the removal below leaves no state to read the name from.
        var displayName = await GetAuthTokenDisplayName(configurationId);
        
        await _writer.RemoveAuthenticationTokenState(configurationId);

        // With promptError false the state is cleared without any message.
        if (promptError)
            _handler.PostErrorMessage(displayName);
    }
    
    /// <summary>
    /// Without a public key it fails at once, before prompting the user. When the handler's result
    /// fails, the user is asked whether to retry: yes calls this method again from the start,
    /// prompting anew, and no returns the last failure message.
    /// </summary>
    private async Task<IMaybe<string>> AuthenticateBasic(AuthenticationConfigurationId configurationId,
        BasicInteractiveAuthenticationContract basicContract)
    {
        if (String.IsNullOrWhiteSpace(basicContract.PublicEncryptionKey))
        {
            return Maybe<string>.Some("Missing encryption key, unable to safely authenticate with basic authentication.");
        }

        var result = await _handler.AuthenticateBasicAsync(basicContract);

        var handleResult = await HandleBasicAuthenticationResponse(configurationId, basicContract, result) as IMaybe<string>;
        if (handleResult.IsNone(out _))
        {
            return Maybe<string>.None();
        }

        return (await _handler.AskUserForRetry(basicContract.GetDisplayName(), handleResult))
            ? await AuthenticateBasic(configurationId, basicContract)
            : handleResult;
    }

    private async Task<IMaybe<string>> HandleBasicAuthenticationResponse(AuthenticationConfigurationId configurationId,
        BasicInteractiveAuthenticationContract contract,
        Result<InteractiveBaseAuthResult, string> response)
    {
        if(response.TryGetSuccessOrFailure(out var success, out var failure))
        {
            // The stored value is Base64 of UTF-8 "username:password"; for example user "a" and
            // password "b" give "a:b", encoded as "YTpi", which is then encrypted.
            var bytes = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{success.Username}:{success.Password}"));
            var encrypted = await _interactiveEncryptionService.EncryptAsync(new AccessToken(bytes), contract.PublicEncryptionKey);
            // Stored with empty identity and refresh tokens, DateTimeOffset.MaxValue as the
            // access-token expiry and no refresh-token expiry. A refresh of this state reaches the
            // throw in RefreshAuthenticationAsyncInternal, because its contract is basic.
            await _writer.PutAuthenticationTokenState(configurationId, new AuthenticationTokenState(encrypted, new IdentityToken(String.Empty), new RefreshToken(String.Empty), DateTimeOffset.MaxValue, null, contract));
            return Maybe<string>.None();
        }
        
        // A blank failure from the handler is replaced with a generic message.
        return Maybe<string>.Some(String.IsNullOrWhiteSpace(failure) ? "Failed to authenticate." : failure);
    }
    
    /// <summary>
    /// Retries pass true for skipUserConfirmation, so only the first attempt asks the user to
    /// confirm.
    /// </summary>
    private async Task<IMaybe<string>> AuthenticateOpenId(AuthenticationConfigurationId configurationId,
        OpenIdInteractiveAuthenticationContract contract,
        bool skipUserConfirmation)
    {
        var loginHint = GetLoginHint(contract);
        var result = await _handler.AuthenticateOpenIdAsync(contract, skipUserConfirmation, loginHint);

        var handleResult = await HandleOpenIdResponse(result, configurationId, contract);
        if (handleResult.IsNone(out _))
            return handleResult;

        return (await _handler.AskUserForRetry(contract.GetDisplayName(), handleResult))
            ? await AuthenticateOpenId(configurationId, contract, true)
            : handleResult;
    }
    
    private async Task<IMaybe<string>> PerformRefreshOpenId(RefreshToken refreshToken,
        AuthenticationConfigurationId configurationId,
        OpenIdInteractiveAuthenticationContract contract)
    {
        // The handler performs the OpenID refresh itself, and its result is stored exactly like a
        // fresh sign-in, including whatever refresh token it returns.
        return await HandleOpenIdResponse(await _handler.RefreshOpenIdAsync(refreshToken, contract), configurationId, contract);
    }

    /// <returns>Maybe&lt;string&gt; type; if Some, it failed with the message</returns>
    private async Task<IMaybe<string>> AuthenticateOAuth(AuthenticationConfigurationId configurationId,
        OAuthInteractiveAuthenticationContract contract,
        bool skipUserConfirmation,
        CancellationToken cancellationToken)
    {
        var loginHint = GetLoginHint(contract);
        var result = await _handler.AuthenticateOAuthAsync(contract, skipUserConfirmation, loginHint);

        // Handle the result from user
        // This will ask the backend to exchange the token
        var handleResult = await HandleClientAuthOAuthResponse(result, configurationId, contract, cancellationToken);
        if (handleResult.IsNone(out _))
            return handleResult;

        // is Some, which means it failed
        return (await _handler.AskUserForRetry(contract.GetDisplayName(), handleResult))
            ? await AuthenticateOAuth(configurationId, contract, true, cancellationToken)
            : handleResult;
    }

    /// <summary>
    /// Performes a refresh for OAuth.
    /// </summary>
    /// <returns>Maybe&lt;string&gt; type; if Some, then the refresh failed</returns>
    private async Task<IMaybe<string>> PerformRefreshOAuth(RefreshToken refreshToken,
        AuthenticationConfigurationId configurationId,
        OAuthInteractiveAuthenticationContract contract,
        CancellationToken cancellationToken)
    {
        var result = await _tokenExchangeService.RefreshTokenAsync(configurationId, refreshToken, cancellationToken);
        // The refresh token just used is passed on, so it can be kept if the server returns none.
        return await HandleExchangeOAuthResponse(result, configurationId, contract, refreshToken.ToMaybe());
    }

    private async Task<IMaybe<string>> HandleClientAuthOAuthResponse(Result<InteractiveOAuthResult, string> response,
        AuthenticationConfigurationId configurationId,
        OAuthInteractiveAuthenticationContract contract,
        CancellationToken cancellationToken)
    {
        // A failure in the user step returns before any server call is made.
        if (response.TryGetSuccessOrFailure(out var success, out var failure) is false)
        {
            return Maybe<string>.Some(String.IsNullOrWhiteSpace(failure) ? "Failed to authenticate." : failure);
        }

        var exchange = await _tokenExchangeService.ExchangeTokenAsync(configurationId, success, cancellationToken);
        // A first sign-in has no earlier refresh token, so None is passed and a missing one from
        // the server is stored as empty.
        return await HandleExchangeOAuthResponse(exchange, configurationId, contract, Maybe<RefreshToken>.None());
    }
    
    private async Task<IMaybe<string>> HandleExchangeOAuthResponse(Result<ExchangeTokenResult, string> exchange,
        AuthenticationConfigurationId configurationId,
        OAuthInteractiveAuthenticationContract contract,
        IMaybe<RefreshToken> previousRefreshToken)
    {
        if (exchange.TryGetSuccessOrFailure(out var authResult, out var failure) is false)
        {
            return Maybe<string>.Some(String.IsNullOrWhiteSpace(failure) ? "Failed to authenticate with OAuth" : failure);
        }
            
        try
        {
            // The access token is stored as the server returned it, with an empty identity token
            // and both expiry times taken from the exchange result. A non-blank refresh token from
            // the server wins; otherwise the previous one is reused, or an empty one if there is
            // none. For example, a refresh that returns only a new access token keeps the old
            // refresh token, so the next refresh can still use it.
            await _writer.PutAuthenticationTokenState(configurationId, new AuthenticationTokenState(new AccessToken(authResult.AccessToken),
                new IdentityToken(String.Empty),
                !String.IsNullOrWhiteSpace(authResult.RefreshToken) ? new RefreshToken(authResult.RefreshToken) : previousRefreshToken.Otherwise(() => new RefreshToken(string.Empty)),
                authResult.AccessTokenExpiresAt,
                authResult.RefreshTokenExpiresAt,
                contract
            ));
        }
        catch (OperationCanceledException)
        {
            // A cancellation while storing becomes an ordinary failure message instead of
            // propagating.
            return Maybe<string>.Some("Failed to authenticate with OAuth");
        }
            
        return Maybe<string>.None();
    }

    private async ValueTask<IMaybe<string>> HandleOpenIdResponse(Result<OpenIdAuthenticationResult, string> response,
        AuthenticationConfigurationId configurationId,
        OpenIdInteractiveAuthenticationContract contract)
    {
        if (response.TryGetSuccessOrFailure(out var success, out var failure) is false)
        {
            return Maybe<string>.Some(String.IsNullOrWhiteSpace(failure) ? "Failed to authenticate with OpenId" : failure);
        }

        // With a null or empty public key the access token is stored as the handler returned it.
        var encrypted = string.IsNullOrEmpty(contract.PublicEncryptionKey) ? success.AccessToken : await _interactiveEncryptionService.EncryptAsync(success.AccessToken, contract.PublicEncryptionKey);
        try
        {
            // OpenID keeps only the access-token expiry; the refresh-token expiry is stored as
            // null.
            await _writer.PutAuthenticationTokenState(configurationId,
                new AuthenticationTokenState(encrypted, success.IdentityToken, success.RefreshToken, success.Expiration, null, contract)
            );
        }
        catch (OperationCanceledException)
        {
            // Cancellation while storing is reported as a failure, as in the OAuth path.
            return Maybe<string>.Some("Failed to authenticate with OpenId");
        }

        return Maybe<string>.None();
    }

    private async ValueTask<String> GetAuthTokenDisplayName(AuthenticationConfigurationId configurationId)
    {
        var curTokenState = await _reader.GetTokenState(configurationId);
        // With no stored state, the name comes from GetDisplayName applied to a null contract.
        return curTokenState != null ? curTokenState.Contract.GetDisplayName() : (null as InteractiveAuthenticationContractBaseDto).GetDisplayName();
    }
    
    private IMaybe<string> GetLoginHint(InteractiveAuthenticationContractBaseDto contract)
    {
        // The provider is asked only when the contract sets PrefillLoginHint; otherwise the
        // handler receives None.
        if (!contract.PrefillLoginHint)
            return Maybe<string>.None();
        
        return _loginHintProvider.GetLoginHint();
    }
}
