/*
 * Builds remote endpoints for environment operations: reading and writing binaries per connector
 * and treasure, starting connector tasks and polling their status, and exchanging tokens.
 */
using Client.Glossary;

namespace Client.Core.Network.Endpoints;

public interface IEnvironmentRequests
{
    RemoteEndpoint GetBinary(ConnectorId connectorId, TreasureId treasureId);
    RemoteEndpoint PutBinary(ConnectorId connectorId, TreasureId treasureId);
    /// <summary>
    /// Starting a task takes an app version, but the status query does not.
    /// </summary>
    RemoteEndpoint ExecuteTask(ApplicationPackageId packageId, AppId appId, AppVersion appVersion, ConnectorTaskId connectorTaskId);
    RemoteEndpoint ExecutionStatus(ApplicationPackageId packageId, AppId appId, ConnectorTaskId connectorTaskId, ConnectorExecutionId executionId);
    RemoteEndpoint TokenCodeExchange();
    RemoteEndpoint TokenRefreshExchange();
}
