using Client.Core.Network;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

/// <summary>
/// Handles a connector that no longer needs the user's sign-in: the stored sign-in is dropped
/// without a message and the call resent.
/// </summary>
public sealed record TokenNotRequiredConnectorHandler(
    InternalStatusCode InternalStatusCode,
    IInteractiveAuthenticationService InteractiveAuthenticationService
) : InternalConnectorErrorHandler(InternalStatusCode)
{
    public override async Task<IReadOnlyDictionary<string, Value>> Handle(IMaybe<InternalStatusCode> previousStatus, IMaybe<ConnectorId> connectorId, IMaybe<Stream> contentStream, Func<InternalStatusCode, Task<IReadOnlyDictionary<string, Value>>> resend, Func<Task<IReadOnlyDictionary<string, Value>>> handleResponse, CancellationToken cancellationToken)
    {
        if (connectorId.TryGetValue(out var conId))
        {
            await InteractiveAuthenticationService.InvalidateAuthenticationAsync(new(conId), false);
        }
        return await resend(InternalStatusCode);
    }
}
