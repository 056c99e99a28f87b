/*
 * ForegroundWaiter waits until the app is in the foreground or a timeout measured on the injected
 * TimeProvider elapses, using the same pattern as the connectivity wait: check immediately,
 * subscribe, check again, then race an event-completed source against a delay. It unsubscribes and
 * cancels the delay on every exit path. AlwaysForegroundStateProvider reports foreground
 * permanently, so a waiter built on it returns true at once.
 */
using Microsoft.Extensions.Logging;

namespace Client.Core.Network.Resilience;

public sealed class ForegroundWaiter : IForegroundWaiter {
    private readonly IAppForegroundStateProvider _foregroundStateProvider;
    private readonly TimeProvider _timeProvider;

    public ForegroundWaiter(IAppForegroundStateProvider foregroundStateProvider, TimeProvider timeProvider) {
        _foregroundStateProvider = foregroundStateProvider;
        _timeProvider = timeProvider;
    }

    public async ValueTask<bool> WaitForForeground(TimeSpan timeout, CancellationToken cancellationToken) {
        if (_foregroundStateProvider.IsForeground) {
            return true;
        }

        var foreground = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        using var timeoutCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        void OnForegroundChanged(object? _, bool isForeground) {
            if (isForeground) {
                foreground.TrySetResult();
            }
        }

        _foregroundStateProvider.ForegroundChanged += OnForegroundChanged;
        try {
            // Catches a switch to foreground made between the first check and the subscription.
            if (_foregroundStateProvider.IsForeground) {
                return true;
            }

            var onTimeout = Task.Delay(timeout, _timeProvider, timeoutCancellation.Token);
            if (ReferenceEquals(await Task.WhenAny(foreground.Task, onTimeout), foreground.Task)) {
                return true;
            }

            // Reached only when the delay finished first; a cancelled caller token rethrows here
            // instead of returning false.
            await onTimeout;
            return false;
        }
        finally {
            _foregroundStateProvider.ForegroundChanged -= OnForegroundChanged;
            await timeoutCancellation.CancelAsync();
        }
    }
}

public sealed class AlwaysForegroundStateProvider: IAppForegroundStateProvider {
    /// <summary>
    /// The state never changes, so handlers are discarded rather than stored.
    /// </summary>
    public event EventHandler<bool>? ForegroundChanged { add {} remove {} }
    public bool IsForeground => true;
}
