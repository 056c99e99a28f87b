/*
 * Picks a connector error handler from response headers, if one applies.
 */
using ElbeRix.Framework.Util;
using System.Net.Http.Headers;

namespace Client.Core.Network;

public interface IConnectorErrorHandlerFactory
{
    IMaybe<InternalConnectorErrorHandler> GetHandler(HttpHeaders headers);
}
