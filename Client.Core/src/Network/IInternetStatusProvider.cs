/*
 * Reports the current internet status and raises an event when it changes.
 */
namespace Client.Core.Network;

public interface IInternetStatusProvider
{
    event EventHandler<NetworkStatus>? StatusChanged;
    NetworkStatus GetCurrentStatus();
}
