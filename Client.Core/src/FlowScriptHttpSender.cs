/*
 * Sends HTTP requests through the given invoker, adding an OpenID Connect bearer token when
 * authentication parameters are supplied and interactive authentication is supported. The
 * authorized path gets a token from GetTokenState, which falls back to interactive Authenticate
 * when the resolver has none stored. After a 401 or 403 it invalidates the authentication and
 * retries once with a re-resolved token. Each request is built in Send, which attaches a fixed
 * transport policy and a callback for rebuilding the message.
 */
using Client.Core.Authentication;
using Client.Core.Contract;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Engine.Scripting2.Runtime.Lib;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using System.Net;
using System.Net.Http.Headers;

namespace Client.Core;

public class FlowScriptHttpSender(
  HttpMessageInvoker invoker,
  IInteractiveAuthenticationService authenticationService,
  IAuthenticationTokenStateResolver authenticationTokenStateResolver) : IHttpSender
{
    private readonly HttpMessageInvoker _invoker = invoker;
    private readonly IInteractiveAuthenticationService _authenticationService = authenticationService;
    private readonly IAuthenticationTokenStateResolver _authenticationTokenStateResolver = authenticationTokenStateResolver;

    /// <summary>
    /// Attached to every outgoing message under RemoteRequestOptions.Policy.
    /// </summary>
    private static readonly EndpointPolicy TransportPolicy = EndpointPolicy.NonIdempotent;

    public Task<HttpResponseMessage> SendAsync(
      Func<ValueTask<HttpRequestMessage>> messageFactory,
      OpenIDConnectParameters? authParameters,
      CancellationToken cancellationToken)
    {
        // Without parameters, or when interactive sign-in is unavailable, the request goes out
        // with no Authorization header at all.
        return authParameters is null || !_authenticationService.SupportsInteractiveAuthentication
          ? Send(messageFactory, accessToken: null, cancellationToken)
          : SendAsyncAuthorized(messageFactory, authParameters, cancellationToken);
    }

    private async Task<HttpResponseMessage> SendAsyncAuthorized(
      Func<ValueTask<HttpRequestMessage>> messageFactory,
      OpenIDConnectParameters authParameters,
      CancellationToken cancellationToken)
    {
        Glossary.AuthenticationConfigurationId authConfigId
          = authParameters.ToAuthConfigId();
        var initialAuthState = await GetTokenState(authConfigId, authParameters, cancellationToken);
        var response = await Send(messageFactory, initialAuthState.AccessToken, cancellationToken);
        // Any status other than 401 and 403, including other failures, is returned to the caller
        // untouched.
        if (response.StatusCode != HttpStatusCode.Unauthorized && response.StatusCode != HttpStatusCode.Forbidden)
        {
            return response;
        }
        // Invalidates the stored authentication for this configuration before re-resolving; the
        // retry below is the last attempt, and its response is returned whatever its status.
        await _authenticationService.InvalidateAuthenticationAsync(authConfigId, false);
        var refreshedAuthState = await GetTokenState(authConfigId, authParameters, cancellationToken);
        return await Send(messageFactory, refreshedAuthState.AccessToken, cancellationToken);
    }

    private async Task<HttpResponseMessage> Send(
      Func<ValueTask<HttpRequestMessage>> messageFactory,
      AccessToken? accessToken,
      CancellationToken cancellationToken)
    {
        // Calls messageFactory anew and decorates the result; since it stores itself under
        // NextAttempt, the pipeline can rebuild a fresh request, so messageFactory must return a
        // new message on each call.
        async ValueTask<HttpRequestMessage> Factory()
        {
            var message = await messageFactory();
            if (accessToken.HasValue)
            {
                var header = new AuthenticationHeaderValue("Bearer", accessToken.Value.Value);
                message.Headers.Authorization = header;
            }
            message.Options.Set(RemoteRequestOptions.Policy, TransportPolicy);
            message.Options.Set(RemoteRequestOptions.NextAttempt, Factory);
            return message;
        }
        var requestMessage = await Factory();
        try
        {
            return await _invoker.SendAsync(requestMessage, cancellationToken);
        }
        finally
        {
            // Only the request is disposed here; the response belongs to the caller.
            requestMessage.Dispose();
        }
    }

    private async Task<AuthenticationTokenState> GetTokenState(
      Glossary.AuthenticationConfigurationId authConfigId,
      OpenIDConnectParameters authParameters,
      CancellationToken cancellationToken)
    {
        // A stored token state is used as is; only when none exists does interactive
        // authentication run.
        if ((await _authenticationTokenStateResolver.GetAuthTokenState(authConfigId, cancellationToken)).TryGetValue(out var tokenState))
        {
            return tokenState;
        }
        var authenticationResponse = await Authenticate(authConfigId, authParameters, cancellationToken);
        if (!authenticationResponse.IsSuccess(out var message))
        {
            throw new InvalidOperationException("Required authentication failure: " + message);
        }
        // Success without stored state afterwards is treated as an internal error, not as a
        // sign-in failure.
        if (!(await _authenticationTokenStateResolver.GetAuthTokenState(authConfigId, cancellationToken)).TryGetValue(out var successTokenState))
        {
            throw new ProgrammerSanityException("Unable to get access to successfully stored openid token");
        }
        return successTokenState;
    }

    private Task<InteractiveAuthenticationResponse> Authenticate(
      Glossary.AuthenticationConfigurationId configurationId,
      OpenIDConnectParameters authParameters,
      CancellationToken cancellationToken)
    {
        // Missing scope and name default to empty, missing collections to empty ones, the
        // validation and HTTPS-metadata flags to true, and private session and email prefill to
        // false.
        return _authenticationService.AuthenticateAsync(
          configurationId,
          new OpenIdInteractiveAuthenticationContract(
            authParameters.Authority,
            authParameters.ClientId,
            authParameters.Scope ?? "",
            authParameters.AdditionalParameters?.ToDictionary() ?? [],
            authParameters.PrivateSession ?? false,
            authParameters.ValidateEndpoints ?? true,
            authParameters.ValidateIssuer ?? true,
            authParameters.ValidateAudience ?? true,
            authParameters.AdditionalEndpointBaseAddresses?.ToArray() ?? [],
            authParameters.RequireHttpsMetadata ?? true,
            DateTimeOffset.MaxValue.Ticks,
            string.Empty,
            authParameters.Name ?? string.Empty,
            authParameters.PrefillUserEmail ?? false),
          cancellationToken);
    }
}
