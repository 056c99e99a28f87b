/*
 * Builds the RemoteEndpoint descriptions for blob transfer, task execution, status polling and
 * token exchange. Every one of them uses an EnvironmentRuntime address, so where it goes depends
 * on the session's edge URL; the endpoints differ only in path and policy.
 */
using Client.Glossary;

namespace Client.Core.Network.Endpoints;

/// <summary>
/// Request descriptions for the customer’s own environment, reached through
/// <c>EndpointAddress.EnvironmentRuntime</c> addresses that the installation address resolver resolves.
/// </summary>
public sealed class EnvironmentRequests : IEnvironmentRequests
{
    /// <summary>
    /// Server failures are retried, which is acceptable because fetching a blob has no side
    /// effects.
    /// </summary>
    public RemoteEndpoint GetBinary(ConnectorId connectorId, TreasureId treasureId) => new(
        new EndpointAddress.EnvironmentRuntime($"/execution/v1/connectors/{connectorId}/blobs/{treasureId}"),
        EndpointPolicy.Standard.WithServerFailureRetry());

    /// <summary>
    /// Uses the same address and policy, retry included, as GetBinary; the HTTP method is chosen by
    /// whoever sends the request.
    /// </summary>
    public RemoteEndpoint PutBinary(ConnectorId connectorId, TreasureId treasureId) => GetBinary(connectorId, treasureId);

    /// <summary>
    /// Marked non-idempotent because starting an execution has side effects, and it carries an
    /// execution token scoped to the package.
    /// </summary>
    public RemoteEndpoint ExecuteTask(
        ApplicationPackageId packageId,
        AppId appId,
        AppVersion appVersion,
        ConnectorTaskId connectorTaskId) => new(
        new EndpointAddress.EnvironmentRuntime(
            $"/execution/v2/appPackages/{packageId}/apps/{appId}/versions/{appVersion}/machineSteps/{connectorTaskId}/userexecution"),
        EndpointPolicy.NonIdempotent.WithExecutionToken(packageId));

    public RemoteEndpoint ExecutionStatus(
        ApplicationPackageId packageId,
        AppId appId,
        ConnectorTaskId connectorTaskId,
        ConnectorExecutionId executionId)
    {
        // The expiry is computed on each call, so every call gives a different URL; for example, a
        // current time of 1700000000 seconds gives exp=1700086400.
        var expiresAt = DateTimeOffset.UtcNow.AddHours(24).ToUnixTimeSeconds();

        return new RemoteEndpoint(
            new EndpointAddress.EnvironmentRuntime(
                $"/execution/v1/appPackages/{packageId}/apps/{appId}/machineSteps/{connectorTaskId}/executionStatuses/{executionId}/userExecution?exp={expiresAt}"),
            EndpointPolicy.Standard.WithExecutionToken(packageId));
    }

    /// <summary>
    /// The code exchange is non-idempotent, while the refresh below uses the standard policy.
    /// </summary>
    public RemoteEndpoint TokenCodeExchange() => new(
        new EndpointAddress.EnvironmentRuntime("/execution/v1/tokenExchange"),
        EndpointPolicy.NonIdempotent);

    public RemoteEndpoint TokenRefreshExchange() => new(
        new EndpointAddress.EnvironmentRuntime("/execution/v1/tokenRefresh"),
        EndpointPolicy.Standard);
}
