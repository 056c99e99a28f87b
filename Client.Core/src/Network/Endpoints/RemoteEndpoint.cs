/*
 * Pairs where a request goes with the policy that governs how it is sent.
 */
namespace Client.Core.Network.Endpoints;

public sealed record RemoteEndpoint(EndpointAddress Address, EndpointPolicy Policy);
