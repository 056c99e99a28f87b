using System.Net.Http.Headers;
using Client.Core.Network.Endpoints;

namespace Client.Core.Network;

/// <summary>
/// Sends requests to the server. A transport failure throws
/// <see cref="Failures.RemoteCallFailedException"/>; any reply, error statuses included, is returned.
/// </summary>
public interface IRemoteChannel
{
    Task<RemoteResponse> Get(RemoteEndpoint endpoint, RemoteIdentity identity, CancellationToken cancellationToken);

    /// <summary>
    /// Sends with the identity of the current session.
    /// </summary>
    Task<RemoteResponse> Get(RemoteEndpoint endpoint, CancellationToken cancellationToken);

    Task<RemoteResponse> Post(
        RemoteEndpoint endpoint,
        Func<Stream, Task> body,
        MediaTypeHeaderValue? contentType = null,
        IReadOnlyList<KeyValuePair<string, string>>? headers = null,
        CancellationToken cancellationToken = default);
}
