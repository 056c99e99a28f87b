/*
 * Pairs a network reachability value with a list of connection types.
 */
namespace Client.Core.Network;

public record struct DeviceConnectivity(
    NetworkReachability Reachability,
    IReadOnlyList<NetworkConnectionType> Transports);
