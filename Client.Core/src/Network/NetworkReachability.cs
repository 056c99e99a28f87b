/*
 * Whether the network offers internet access or nothing.
 */
namespace Client.Core.Network;

public enum NetworkReachability
{
    None,
    InternetAccess,
}
