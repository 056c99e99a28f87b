using Client.Core.Authentication;
using Client.Core.Network.Endpoints;
using Client.Core.Session;
using Microsoft.Extensions.Caching.Memory;

namespace Client.Core.Network;

/// <summary>
/// This record contains the set of services needed for an <see cref="IRemoteChannel"/> to
/// work correctly. It exists mainly to simplify dependency injection test setups.
/// </summary>
/// <param name="Channel">The remote channel instance to use.</param>
/// <param name="ExecutionTokenCacheCleaner">
/// The <see cref="IExecutionTokenCacheCleaner"/> used to clean up execution tokens when
/// they expire.
/// </param>
/// <param name="UnauthenticatedInvoker">
/// A <see cref="HttpMessageInvoker"/> used to send requests without the execution
/// token handling.
/// </param>
public sealed record RemoteChannelServices(
    IRemoteChannel Channel,
    IExecutionTokenCacheCleaner ExecutionTokenCacheCleaner,
    HttpMessageInvoker UnauthenticatedInvoker)
{
    /// <summary>
    /// The channel for the session the reader gives at each call, its execution tokens fetched
    /// through a B2C-only channel over the same invoker and kept in the cache.
    /// </summary>
    public static RemoteChannelServices Create(HttpMessageInvoker invoker, ISessionStateReader sessionStateReader, IMemoryCache memoryCache, TimeProvider timeProvider, string origin)
    {
        var b2COnly = new RemoteChannel(invoker, new InstallationAddressResolver(), sessionStateReader, null, origin);
        var tokens = new ExecutionTokenManager(new ExecutionTokenFetcher(b2COnly, new CloudRequests()), memoryCache, timeProvider);
        return new RemoteChannelServices(new RemoteChannel(invoker, new InstallationAddressResolver(), sessionStateReader, tokens, origin), tokens, invoker);
    }
}
