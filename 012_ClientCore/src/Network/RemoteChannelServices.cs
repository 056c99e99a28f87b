using Client.Core.Authentication;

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
    HttpMessageInvoker UnauthenticatedInvoker);
