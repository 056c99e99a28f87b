/*
 * Downloads one treasure through a connector into the given vault; the call can be cancelled.
 */
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core.Network;

public interface ITreasureDownloadService
{
    Task DownloadTreasure(ConnectorId connectorId, TreasureId treasureId, ITreasureVault treasureVault, CancellationToken cancellationToken);
}
