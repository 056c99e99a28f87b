/*
 * A call whose previousStatus equals this handler's own code counts as a second rejection; any
 * other call refreshes the sign-in through the refresh token and resends with this code. Every
 * path either resends or throws InvalidOperationException.
 */
using Client.Core.Network;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

/// <summary>
/// Handles a connector that rejected the user's token (access denied or forbidden): the sign-in is
/// refreshed and the call resent once; rejected again, the sign-in is dropped and the call fails.
/// </summary>
public sealed record TokenFailureConnectorHandler(
    InternalStatusCode InternalStatusCode,
    IInteractiveAuthenticationService InteractiveAuthenticationService
) : InternalConnectorErrorHandler(InternalStatusCode)
{
    public override async Task<IReadOnlyDictionary<string, Value>> Handle(IMaybe<InternalStatusCode> previousStatus, IMaybe<ConnectorId> connectorId, IMaybe<Stream> contentStream, Func<InternalStatusCode, Task<IReadOnlyDictionary<string, Value>>> resend, Func<Task<IReadOnlyDictionary<string, Value>>> handleResponse, CancellationToken cancellationToken)
    {
        // The sign-in is keyed by the connector id, which becomes the configuration id below, so
        // nothing can be refreshed without it.
        if (!connectorId.TryGetValue(out var conId))
        {
            throw new InvalidOperationException("Unable to refresh the connector sign-in as the connector id is missing.");
        }
        if (previousStatus.TryGetValue(out var previous) && previous == InternalStatusCode)
        {
            // true asks for an error prompt as the stored sign-in is dropped, before the throw
            // ends the retries.
            await InteractiveAuthenticationService.InvalidateAuthenticationAsync(new(conId), true);
            throw new InvalidOperationException($"The connector rejected the refreshed sign-in ({InternalStatusCode}).");
        }

        // true selects the refresh-token path of the service.
        var result = await InteractiveAuthenticationService.RefreshAuthenticationAsync(new(conId), true, cancellationToken);
        // A failed refresh with blank error text falls back to a generic message.
        return result.IsSuccess(out var error)
            ? await resend(InternalStatusCode)
            : throw new InvalidOperationException(string.IsNullOrWhiteSpace(error) ? "The connector sign-in could not be refreshed." : error);
    }
}
