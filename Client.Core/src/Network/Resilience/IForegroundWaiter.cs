/*
 * Waits for the app to reach the foreground, with a timeout and cancellation, and reports the
 * outcome as a boolean.
 */
namespace Client.Core.Network.Resilience;

public interface IForegroundWaiter
{
    ValueTask<bool> WaitForForeground(TimeSpan timeout, CancellationToken cancellationToken);
}
