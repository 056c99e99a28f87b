/*
 * Waits until the status provider reports anything other than Disconnected, or until a timeout
 * measured on the injected TimeProvider elapses. It returns true at once if already connected;
 * otherwise it subscribes to status changes and races an event-completed source against a delay,
 * unsubscribing and cancelling the delay on every exit path.
 */
using Microsoft.Extensions.Logging;

namespace Client.Core.Network.Resilience;

public sealed class ConnectivityWaiter : IConnectivityWaiter {
    private readonly IInternetStatusProvider _internetStatusProvider;
    private readonly TimeProvider _timeProvider;

    public ConnectivityWaiter(IInternetStatusProvider internetStatusProvider, TimeProvider timeProvider) {
        _internetStatusProvider = internetStatusProvider;
        _timeProvider = timeProvider;
    }

    public async ValueTask<bool> WaitForConnection(TimeSpan timeout, CancellationToken cancellationToken) {
        if (_internetStatusProvider.GetCurrentStatus() is not NetworkStatus.Disconnected) {
            return true;
        }

        var connectionAvailable = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        using var timeoutCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        void OnStatusChanged(object? _, NetworkStatus status) {
            if (status is not NetworkStatus.Disconnected) {
                connectionAvailable.TrySetResult();
            }
        }

        _internetStatusProvider.StatusChanged += OnStatusChanged;
        try {
            // Checking again after subscribing catches a change that arrived between the first
            // check and the subscription, which would otherwise leave the wait running until the
            // timeout.
            if (_internetStatusProvider.GetCurrentStatus() is not NetworkStatus.Disconnected) {
                return true;
            }

            var onTimeout = Task.Delay(timeout, _timeProvider, timeoutCancellation.Token);
            if (ReferenceEquals(await Task.WhenAny(connectionAvailable.Task, onTimeout), connectionAvailable.Task)) {
                return true;
            }

            // The delay won the race; awaiting it rethrows cancellation when the caller's token
            // ended it, so cancellation surfaces as an exception rather than false.
            await onTimeout;
            return false;
        }
        finally {
            _internetStatusProvider.StatusChanged -= OnStatusChanged;
            // Stops the still-pending delay when the connection won the race or the method
            // returned early.
            await timeoutCancellation.CancelAsync();
        }
    }
}
