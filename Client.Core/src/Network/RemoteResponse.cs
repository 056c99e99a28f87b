using System.Net.Http.Headers;
using Client.Core.Network.Endpoints;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Network;

/// <summary>
/// This class models the essential aspects of a response sent from
/// a remote node.
/// </summary>
public sealed class RemoteResponse: IDisposable
{
    // Used to track and call Dispose on the underlying HTTP
    // response message, which owns the Stream in this object.
    private readonly IDisposable? _owner;

    /// <summary>
    /// The content of the response, if any.
    /// </summary>
    public IMaybe<Stream> Content { get; private set; }

    /// <summary>
    /// The status describing how the remote handled the request.
    /// </summary>
    public RemoteStatusCode RemoteStatus { get; }

    /// <summary>
    /// The status of the response.
    /// </summary>
    public ResponseStatusCode ResponseStatus { get; }
    
    /// <summary>
    /// The raw header values from the response.
    /// </summary>
    public HttpHeaders Headers { get; }

    /// <summary>
    /// The content headers from the response.
    /// </summary>
    public HttpContentHeaders ContentHeaders { get; }

    /// <summary>
    /// The location to retrieve the result from. This is
    /// set only if <see cref="RemoteStatus"/> is "Accepted".
    /// </summary>
    public IMaybe<RemoteEndpoint> Location { get; }

    /// <summary>
    /// The trace reference of the response, if the remote supplied one.
    /// </summary>
    public IMaybe<TreasureId> TraceReference { get; }

    /// <param name="stream">
    /// The body of the response message. This may be null.
    /// </param>
    /// <param name="remoteStatus">
    /// The status describing how the remote handled the request.
    /// </param>
    /// <param name="responseStatus">
    /// The status of the response.
    /// </param>
    /// <param name="headers">
    /// The unparsed HTTP headers in the response.
    /// </param>
    /// <param name="location">
    /// The location to retrieve the result from; only used when the remote status is "Accepted".
    /// </param>
    /// <param name="contentHeaders">
    /// The content headers of the response.
    /// </param>
    /// <param name="treasureId">
    /// The trace reference of the response, if any.
    /// </param>
    /// <param name="owner">
    /// A disposable instance that owns the <see cref="Stream"/>.
    /// </param>
    public RemoteResponse(
        Stream? stream,
        RemoteStatusCode remoteStatus,
        ResponseStatusCode responseStatus,
        HttpHeaders headers,
        RemoteEndpoint location,
        HttpContentHeaders? contentHeaders,
        Guid? treasureId,
        IDisposable? owner = null) {
        // A null stream becomes an empty Maybe, so callers never see a null Content.
        Content = stream.ToMaybe();
        RemoteStatus = remoteStatus;
        ResponseStatus = responseStatus;
        Headers = headers;
        // The null-forgiving operator only silences the warning; ContentHeaders can still be null
        // at runtime when the caller passed null.
        ContentHeaders = contentHeaders!;
        // Location is kept only for Accepted responses; for any other status the supplied endpoint
        // is dropped even if it is set.
        Location = remoteStatus != RemoteStatusCode.Accepted
            ? Actually.No<RemoteEndpoint>()
            : location.ToMaybe();
        // The nullable Guid is unwrapped only after the null check, so the cast cannot throw.
        TraceReference = treasureId is null
            ? Actually.No<TreasureId>()
            : new TreasureId((Guid)treasureId).ToSome();
        _owner = owner;
    }

    /// <summary>
    /// Determines whether the remote invocation describes a successful answer.
    /// </summary>
    public bool IsSuccess => RemoteStatus is RemoteStatusCode.Success or RemoteStatusCode.OkWithAlerts or RemoteStatusCode.Accepted &&
                             ResponseStatus == ResponseStatusCode.Succeeded;

    /// <summary>
    /// Typical <see cref="IDisposable.Dispose"/> pattern.
    /// </summary>
    public void Dispose() {
        Dispose(true);
    }

    /// <summary>
    /// Only the managed path exists because this class holds no unmanaged resources and has no
    /// finalizer.
    /// </summary>
    private void Dispose(bool disposing) {
        if (disposing)
        {
            // The stream is disposed before its owner, then Content is cleared so a second Dispose
            // call does not touch it again.
            if (Content.TryGetValue(out var stream))
            {
                stream.Dispose();
                Content = Actually.No<Stream>();
            }
            // The owner is disposed on every call; repeated Dispose calls reach it each time, so
            // it must tolerate being disposed more than once.
            _owner?.Dispose();
        }
    }
}
