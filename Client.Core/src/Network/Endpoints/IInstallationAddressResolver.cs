/*
 * Turns an endpoint address and a remote identity into a string address.
 */
namespace Client.Core.Network.Endpoints;

public interface IInstallationAddressResolver
{
    string Resolve(EndpointAddress address, RemoteIdentity identity);
}
