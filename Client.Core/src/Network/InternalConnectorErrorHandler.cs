/*
 * Base record for handlers chosen by a response's internal status code. Handle yields the
 * response's value dictionary. It gets the prior status, optional connector and content, a resend
 * callback taking a status, and a default response handler.
 */
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;
using Client.Glossary;

namespace Client.Core.Network;

public abstract record InternalConnectorErrorHandler(InternalStatusCode InternalStatusCode)
{
    public abstract Task<IReadOnlyDictionary<string, Value>> Handle(
        IMaybe<InternalStatusCode> previousStatus, IMaybe<ConnectorId> connectorId,
        IMaybe<Stream> contentStream, Func<InternalStatusCode, Task<IReadOnlyDictionary<string, Value>>> resend,
        Func<Task<IReadOnlyDictionary<string, Value>>> handleResponse, CancellationToken cancellationToken);
}
