/*
 * Waits for connectivity, with a timeout and cancellation, and reports the outcome as a boolean.
 */
namespace Client.Core.Network.Resilience;

public interface IConnectivityWaiter
{
    ValueTask<bool> WaitForConnection(TimeSpan timeout, CancellationToken cancellationToken);
}
