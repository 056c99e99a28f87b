/*
 * Handles an internal status code the client does not recognise by throwing
 * ProgrammerSanityException. It ignores every argument and calls neither resend nor
 * handleResponse.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using Microsoft.Extensions.Logging;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Network;

public sealed record UnknownConnectorErrorHandler(
    InternalStatusCode InternalStatusCode
) : InternalConnectorErrorHandler(InternalStatusCode)
{
    /// <summary>
    /// The exception is thrown synchronously, before any Task exists, so a caller sees it when
    /// invoking Handle rather than when awaiting it.
    /// </summary>
    public override Task<IReadOnlyDictionary<string, Value>> Handle(IMaybe<InternalStatusCode> previousStatus, IMaybe<ConnectorId> connectorId, IMaybe<Stream> contentStream,
        Func<InternalStatusCode, Task<IReadOnlyDictionary<string, Value>>> resend,
        Func<Task<IReadOnlyDictionary<string, Value>>> handleResponse, CancellationToken cancellationToken) 
        => throw new ProgrammerSanityException("Unknown internal status code returned from remote, cannot handle.");
}
