/*
 * Network status, from disconnected through online to stably online.
 */
namespace Client.Core.Network;

public enum NetworkStatus
{
    Disconnected,
    Online,
    StableOnline,
}
