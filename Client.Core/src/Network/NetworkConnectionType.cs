/*
 * Kinds of network connection, plus a value for a stable connection.
 */
namespace Client.Core.Network;

public enum NetworkConnectionType
{
    Ethernet,
    WiFi,
    Cellular,
    Bluetooth,
    StableConnection,
}
