using System.Net.Http;
using System.Net.Sockets;

namespace Client.Core.Network;

/// <summary>
/// Classifies the exceptions of .NET's HTTP stack one at a time (the caller walks the inner
/// exceptions): a request whose connection was never made (refused, name or route not found, no
/// secure connection) was never sent; one whose connection broke or timed out after it was made may
/// have reached the server.
/// </summary>
public class DotNetNetworkExceptionClassifier : IPlatformNetworkExceptionClassifier
{
    public bool IsRequestNeverSent(Exception exception) => exception switch
    {
        SocketException socket => socket.SocketErrorCode is SocketError.ConnectionRefused or SocketError.HostNotFound
            or SocketError.HostUnreachable or SocketError.NetworkUnreachable or SocketError.NetworkDown
            or SocketError.AddressNotAvailable or SocketError.TryAgain or SocketError.NoData,
        HttpRequestException http => http.HttpRequestError is HttpRequestError.NameResolutionError or HttpRequestError.SecureConnectionError,
        _ => false,
    };

    public bool IsDeliveryIndeterminate(Exception exception) => exception switch
    {
        SocketException socket => socket.SocketErrorCode is SocketError.ConnectionReset or SocketError.ConnectionAborted
            or SocketError.NetworkReset or SocketError.TimedOut or SocketError.Shutdown,
        HttpRequestException http => http.HttpRequestError is HttpRequestError.ResponseEnded,
        HttpIOException io => io.HttpRequestError is HttpRequestError.ResponseEnded,
        TimeoutException => true,
        _ => false,
    };
}
