/*
 * Both public methods hand an endpoint and a callback writing their fields to Exchange, which
 * streams one JSON object into the POST body with configurationId first. A non-success response,
 * missing content, a failed remote call and malformed JSON all come back as a failure text; any
 * other exception propagates to the caller.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Client.Core.Failures;
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

/// <summary>
/// Posts the code or refresh token, with the configuration id, as JSON to the environment's
/// token endpoints and reads the token pair back.
/// </summary>
public sealed class TokenExchangeService(IRemoteChannel remoteChannel, IEnvironmentRequests environmentRequests) : ITokenExchangeService
{
    /// <summary>
    /// Content type sent with every exchange body.
    /// </summary>
    private static readonly MediaTypeHeaderValue Json = new("application/json");

    /// <summary>
    /// Body shape: {"configurationId": ..., "code": ..., "verifier": ..., "redirectUri": ...}.
    /// </summary>
    public Task<Result<ExchangeTokenResult, string>> ExchangeTokenAsync(AuthenticationConfigurationId configurationId, InteractiveOAuthResult result, CancellationToken cancellationToken) =>
        Exchange(environmentRequests.TokenCodeExchange(), configurationId, writer =>
        {
            writer.WriteString("code", result.Code);
            writer.WriteString("verifier", result.Verifier);
            writer.WriteString("redirectUri", result.RedirectUri);
        }, cancellationToken);

    /// <summary>
    /// Body shape: {"configurationId": ..., "refreshToken": ...}.
    /// </summary>
    public Task<Result<ExchangeTokenResult, string>> RefreshTokenAsync(AuthenticationConfigurationId configurationId, RefreshToken refreshToken, CancellationToken cancellationToken) =>
        Exchange(environmentRequests.TokenRefreshExchange(), configurationId,
            writer => writer.WriteString("refreshToken", refreshToken.Value), cancellationToken);

    /// <summary>
    /// Returns the parsed result or an error string, each converted implicitly into the Result.
    /// </summary>
    private async Task<Result<ExchangeTokenResult, string>> Exchange(RemoteEndpoint endpoint, AuthenticationConfigurationId configurationId, Action<Utf8JsonWriter> writeFields, CancellationToken cancellationToken)
    {
        try
        {
            using var response = await remoteChannel.Post(endpoint, async stream =>
            {
                // await using disposes the writer when the callback ends, which flushes the
                // buffered JSON into the request stream; without it the body could stay
                // incomplete.
                await using var writer = new Utf8JsonWriter(stream);
                writer.WriteStartObject();
                writer.WriteString("configurationId", configurationId.Value);
                writeFields(writer);
                writer.WriteEndObject();
            }, Json, cancellationToken: cancellationToken);

            // The error text includes the remote status.
            if (!response.IsSuccess || !response.Content.TryGetValue(out var content))
                return $"Token exchange failed: {response.RemoteStatus}";
            // An unparsable body lands in the JsonException catch below.
            return await JsonSerializer.DeserializeAsync(content, TokenExchangeJsonContext.Default.ExchangeTokenResult, cancellationToken);
        }
        catch (RemoteCallFailedException exception)
        {
            return exception.Message;
        }
        catch (JsonException exception)
        {
            return exception.Message;
        }
    }
}
