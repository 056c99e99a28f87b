/*
 * Handles a connector error status by running interactive user authentication and then resending
 * the request. Handle requires a connector id, a response body and a service that supports
 * interactive authentication, and throws InvalidOperationException otherwise. It reads the body as
 * JSON authentication instructions and passes them with the connector id to the service. On
 * success it returns whatever resend yields, and on failure it throws with the service's error
 * text.
 */
using System.Text.Json;
using Client.Core.Contract;
using Client.Core.Network;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

public sealed record UserAuthConnectorHandler(
    /// <summary>
    /// The status code connectors must return to instruct the connector to authenticate with the user
    /// </summary>
    InternalStatusCode InternalStatusCode,
    /// <summary>
    /// The interactive authentication service available for user authentication
    /// </summary>
    IInteractiveAuthenticationService InteractiveAuthenticationService
) : InternalConnectorErrorHandler(InternalStatusCode)
{
    public override async Task<IReadOnlyDictionary<string, Value>> Handle(IMaybe<InternalStatusCode> previousStatus, IMaybe<ConnectorId> connectorId, IMaybe<Stream> contentStream, Func<InternalStatusCode, Task<IReadOnlyDictionary<string, Value>>> resend, Func<Task<IReadOnlyDictionary<string, Value>>> handleResponse, CancellationToken cancellationToken)
    {
        // These checks run before any of the stream is read, so a missing id or body fails without
        // consuming the content.
        if (!connectorId.TryGetValue(out var conId))
        {
            throw new InvalidOperationException("Unable to perform interactive authentication as the connector id is missing.");
        }
        if (!contentStream.TryGetValue(out var content))
        {
            throw new InvalidOperationException("Unable to perform interactive authentication as the response from the connector was invalid.");
        }
        if (!InteractiveAuthenticationService.SupportsInteractiveAuthentication)
        {
            throw new InvalidOperationException("Unable to perform interactive authentication as the service does not support it.");
        }

        // The body is read to its end here with source-generated serializer metadata, so the
        // stream cannot be parsed again afterwards.
        var instructions = await JsonSerializer.DeserializeAsync<InteractiveAuthenticationContractBaseDto>(content, InteractiveAuthenticationJsonContext.Default.InteractiveAuthenticationContractBaseDto, cancellationToken);
        var result = await InteractiveAuthenticationService.AuthenticateAsync(new(conId), instructions, cancellationToken);
        if (result.IsSuccess(out var err))
        {
            // The request is resent with this handler's own status code, and that call's result
            // becomes the handler's result.
            return await resend(InternalStatusCode);
        }
        else
        {
            // An empty or whitespace-only error from the service is replaced by a generic message.
            throw new Exception(string.IsNullOrWhiteSpace(err) ? "An unknown error occurred when trying to authenticate with the connector." : err);
        }
    }
}
