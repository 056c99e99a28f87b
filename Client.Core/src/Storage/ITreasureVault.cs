/*
 * Holds treasures by id as streams, written through a callback that returns a treasure. It also
 * records remote-cache expirations per connector and treasure.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;
using System.IO;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core.Storage;

public interface ITreasureVault
{
    ValueTask ClearVault();
    ValueTask RemoveTreasure(TreasureId id);
    ValueTask<Stream> OpenTreasure(TreasureId id);
    ValueTask<Treasure> WriteTreasure(TreasureId id, Func<Stream, ValueTask> writer);
    ValueTask<bool> VaultContains(TreasureId id);
    ValueTask PutRemoteCache(ConnectorId connectorId, Blob blob);
    /// <summary>
    /// This is the only synchronous vault member, and it returns a maybe.
    /// </summary>
    IMaybe<DateTimeOffset> GetRemoteCacheExpiration(ConnectorId connectorId, TreasureId treasureId);
    Task Comb(IEnumerable<TreasureId> treasureIdsToKeep);
}
