using Client.Glossary;

namespace ElbeRix.Flow.Engine.Runtime.Data;

/// <summary>
/// Keeps the treasures of an execution: saved by the run, or downloaded from a connector.
/// </summary>
public interface ITreasurer : IReadonlyTreasurer
{
    Task<Treasure> SaveTreasure(Func<Stream, ValueTask> writer, TreasureId id);
    Task DownloadTreasure(ConnectorId connectorId, TreasureId treasureId, CancellationToken cancellationToken);
}
