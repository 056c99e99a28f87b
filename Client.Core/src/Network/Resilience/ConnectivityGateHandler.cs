/*
 * A delegating handler that, for requests whose policy requires connectivity, waits up to the
 * configured connection timeout for a connection before passing the request on. If the wait
 * reports false, it throws a ClientNetworkException with reason ConnectivityTimeout and the
 * request is never sent; other requests pass straight through.
 */
using System.Net.Http;
using Client.Core.Failures;
using Client.Core.Network.Exceptions;

namespace Client.Core.Network.Resilience;

internal sealed class ConnectivityGateHandler : DelegatingHandler {
    private readonly IConnectivityWaiter _connectivityWaiter;
    private readonly NetworkResilienceOptions _options;

    internal ConnectivityGateHandler(IConnectivityWaiter connectivityWaiter, NetworkResilienceOptions options) {
        _connectivityWaiter = connectivityWaiter;
        _options = options;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) {
        if (RemoteRequestOptions.GetPolicy(request).RequiresConnectivity) {
            if (!await _connectivityWaiter.WaitForConnection(_options.ConnectionTimeout, cancellationToken)) {
                throw new ClientNetworkException(KnownReasonKind.ConnectivityTimeout);
            }
        }

        return await base.SendAsync(request, cancellationToken);
    }
}
