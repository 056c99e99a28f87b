/*
 * Uploads one treasure through a connector, reading it via a read-only treasurer and the given
 * vault; the call can be cancelled.
 */
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core.Network;

public interface ITreasureUploaderService
{
    Task UploadTreasure(ConnectorId connectorId, TreasureId treasureId, IReadonlyTreasurer readonlyTreasurer, ITreasureVault vault, CancellationToken cancellationToken);
}
