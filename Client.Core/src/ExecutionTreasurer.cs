/*
 * Wraps a writable treasurer with an ordered list of read-only treasurers that are consulted first
 * for opening and lookup, while downloads and saves go straight to the inner treasurer.
 */
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core;

public class ExecutionTreasurer : ITreasurer
{
    private readonly IReadOnlyList<IReadonlyTreasurer> _readonlyTreasurers;
    private readonly ITreasurer _innerTreasurer;

    public ExecutionTreasurer(IReadOnlyList<IReadonlyTreasurer> readonlyTreasurers, ITreasurer innerTreasurer)
    {
        _readonlyTreasurers = readonlyTreasurers;
        _innerTreasurer = innerTreasurer;
    }
    
    public async Task<Stream> OpenTreasure(Treasure treasure)
    {
        // The first read-only treasurer in list order that contains the treasure serves it, and
        // the search stops there.
        foreach (var readonlyTreasurer in _readonlyTreasurers)
        {
            if (!await readonlyTreasurer.ContainsTreasure(treasure))
            {
                continue;
            }
            
            return await readonlyTreasurer.OpenTreasure(treasure);
        }

        // When nothing matched, the inner treasurer opens the treasure by its identity, not by the
        // treasure itself.
        return await _innerTreasurer.OpenTreasure(treasure.Identity);
    }

    public async ValueTask<bool> ContainsTreasure(Treasure treasure)
    {
        foreach (var readonlyTreasurer in _readonlyTreasurers)
        {
            if (await readonlyTreasurer.ContainsTreasure(treasure))
            {
                return true;
            }
        }

        // The inner treasurer is asked only when no read-only treasurer reported a match.
        return await _innerTreasurer.ContainsTreasure(treasure);
    }

    public Task DownloadTreasure(Client.Glossary.ConnectorId connectorId, Client.Glossary.TreasureId treasureId, CancellationToken cancellationToken)
    {
        return _innerTreasurer.DownloadTreasure(connectorId, treasureId, cancellationToken);
    }

    public Task<Treasure> SaveTreasure(Func<Stream, ValueTask> writer, Client.Glossary.TreasureId id)
    {
        return _innerTreasurer.SaveTreasure(writer, id);
    }
}
