/*
 * Checks the real .NET network exception classifier against two genuine HttpClient failures
 * produced on loopback. The first is a connection refused because nothing listens on the port. The
 * second is a response that ends before its declared body is complete. Both predicates are tried
 * against every exception in each failure's InnerException chain, so a match at any depth counts.
 */
using System.Net;
using System.Net.Sockets;
using Client.Core.Network;

namespace Client.Core.Tests;

public sealed class NetworkExceptionClassifierTests
{
    /// <summary>
    /// Walks from the given exception through each InnerException, outermost first; a null start
    /// yields nothing.
    /// </summary>
    private static IEnumerable<Exception> Chain(Exception? exception)
    {
        for (; exception is not null; exception = exception.InnerException)
            yield return exception;
    }

    /// <summary>
    /// A refused connection may be retried for any request; a response cut off after the request went
    /// out only for idempotent ones.
    /// </summary>
    [Fact]
    public async Task A_refused_connection_was_never_sent_and_a_cut_off_response_may_have_been_delivered()
    {
        var classifier = new DotNetNetworkExceptionClassifier();
        // Binding to port 0 lets the OS pick a free port, and stopping the listener right away
        // leaves that port closed, so the first request is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAsync($"http://127.0.0.1:{port}/"));

        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closing = Task.Run(async () =>
        {
            using var socket = await listener.AcceptSocketAsync();
            await socket.ReceiveAsync(new byte[1024]);
            // Declares a 100 byte body but sends only 3 bytes before the socket is disposed, so
            // the client sees the response cut off after its request was received.
            await socket.SendAsync("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\nabc"u8.ToArray());
        });
        var cut = await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAsync($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/"));
        await closing;
        listener.Stop();

        Assert.Contains(Chain(refused), classifier.IsRequestNeverSent);
        Assert.DoesNotContain(Chain(refused), classifier.IsDeliveryIndeterminate);
        Assert.Contains(Chain(cut), classifier.IsDeliveryIndeterminate);
        Assert.DoesNotContain(Chain(cut), classifier.IsRequestNeverSent);
    }
}
