/*
 * Exercises TransientRetryHandler in front of a stub server. The stub's first answer is supplied
 * per test, and every later answer is 200 OK. Connectivity is always online and delays are 1 to 2
 * ms. The stub classifier maps IOException to never sent and TimeoutException to possibly
 * delivered. That way each test isolates how the endpoint's retry mode decides whether a 503 or an
 * exception leads to a second attempt.
 */
using System.Net;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Network.Resilience;

namespace Client.Core.Tests;

public sealed class TransientRetryTests
{
    private sealed class Online : IInternetStatusProvider
    {
        public event EventHandler<NetworkStatus>? StatusChanged { add { } remove { } }
        public NetworkStatus GetCurrentStatus() => NetworkStatus.Online;
    }

    private sealed class Connected : IConnectivityWaiter
    {
        public ValueTask<bool> WaitForConnection(TimeSpan timeout, CancellationToken cancellationToken) => ValueTask.FromResult(true);
    }

    /// <summary>
    /// Classifies <see cref="IOException"/> as never sent and <see cref="TimeoutException"/> as
    /// possibly delivered.
    /// </summary>
    private sealed class Classifier : IPlatformNetworkExceptionClassifier
    {
        public bool IsRequestNeverSent(Exception exception) => exception is IOException;
        public bool IsDeliveryIndeterminate(Exception exception) => exception is TimeoutException;
    }

    /// <summary>
    /// Counts each send; only the first call runs the supplied factory, which may throw to stand
    /// for a network failure.
    /// </summary>
    private sealed class Server(Func<HttpResponseMessage> first) : HttpMessageHandler
    {
        public int Calls;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(++Calls == 1 ? first() : new HttpResponseMessage(HttpStatusCode.OK));
    }

    private static async Task<(Server Server, HttpResponseMessage Response)> Send(NetworkRetryMode mode, Func<HttpResponseMessage> first)
    {
        var server = new Server(first);
        var handler = new TransientRetryHandler(new Online(), new Connected(), new Classifier(), TimeProvider.System,
            new NetworkResilienceOptions { InitialDelay = TimeSpan.FromMilliseconds(1), MaxDelay = TimeSpan.FromMilliseconds(2) })
        {
            InnerHandler = server,
        };
        // Each request carries a policy with the retry mode under test and a factory for the next
        // attempt. The factory builds a fresh request, so a retry sends a new message object
        // rather than the one already sent.
        HttpRequestMessage Create()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/");
            request.Options.Set(RemoteRequestOptions.Policy, EndpointPolicy.Standard with { Retry = mode });
            request.Options.Set(RemoteRequestOptions.NextAttempt, () => ValueTask.FromResult(Create()));
            return request;
        }
        return (server, await new HttpMessageInvoker(handler).SendAsync(Create(), CancellationToken.None));
    }

    /// <summary>
    /// Only ServerFailure mode retries the 503, giving two calls and a final 200;
    /// DeliveryIndeterminate returns the 503 from its single call.
    /// </summary>
    [Theory]
    [InlineData(NetworkRetryMode.ServerFailure, 2)]
    [InlineData(NetworkRetryMode.DeliveryIndeterminate, 1)]
    public async Task Server_errors_are_retried_only_when_the_endpoint_allows_server_failure_retries(NetworkRetryMode mode, int calls)
    {
        var (server, response) = await Send(mode, () => new HttpResponseMessage(HttpStatusCode.ServiceUnavailable));
        Assert.Equal(calls, server.Calls);
        Assert.Equal(calls == 2 ? HttpStatusCode.OK : HttpStatusCode.ServiceUnavailable, response.StatusCode);
    }

    [Theory]
    [InlineData(NetworkRetryMode.FailedToSend, typeof(IOException), true)]
    [InlineData(NetworkRetryMode.FailedToSend, typeof(TimeoutException), false)]
    [InlineData(NetworkRetryMode.DeliveryIndeterminate, typeof(TimeoutException), true)]
    public async Task Failures_are_retried_by_whether_the_request_may_have_arrived(NetworkRetryMode mode, Type failure, bool retried)
    {
        // The failure is wrapped in an HttpRequestException, which neither stub predicate matches,
        // so a retry can only come from classifying the inner exception.
        var wrapped = new HttpRequestException("failed", (Exception)Activator.CreateInstance(failure)!);
        Func<HttpResponseMessage> first = () => throw wrapped;

        // FailedToSend retries only the never-sent IOException; for a TimeoutException the very
        // same exception instance surfaces. DeliveryIndeterminate retries the TimeoutException.
        if (retried)
            Assert.Equal(HttpStatusCode.OK, (await Send(mode, first)).Response.StatusCode);
        else
            Assert.Same(wrapped, await Assert.ThrowsAsync<HttpRequestException>(() => Send(mode, first)));
    }
}
