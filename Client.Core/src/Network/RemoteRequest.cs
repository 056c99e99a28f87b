using Client.Core.Network.Endpoints;

namespace Client.Core.Network;

using System.Net.Http.Headers;

/// <summary>
/// This record models the essential bits of a command or query being sent over a
/// <see cref="RemoteChannel"/>.
/// </summary>
/// <param name="Method">The HTTP method used by the request.</param>
/// <param name="Endpoint">The endpoint the request is sent to.</param>
public sealed record RemoteRequest(
    HttpMethod Method,
    RemoteEndpoint Endpoint)
{
    /// <summary>
    /// The content to send as the body for this request.
    /// </summary>
    public Func<Stream, Task>? Body { get; init; }

    /// <summary>
    /// The content type to send for this request.
    /// </summary>
    public MediaTypeHeaderValue? ContentType { get; init; }

    /// <summary>
    /// Additional headers to add. In general, library clients or contributors should
    /// never use this parameter. Use this parameter only when you are implementing a
    /// domain type in Client.Core and you need to respect a resource-specific constraint
    /// that doesn't fit in the general concept of this library.
    /// </summary>
    public IReadOnlyList<KeyValuePair<string, string>> AdditionalHeaders { get; init; }
        = Array.Empty<KeyValuePair<string, string>>();
}
