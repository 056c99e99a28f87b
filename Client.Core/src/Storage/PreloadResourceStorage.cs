/*
 * Stores one preload Value in the single entry "preload.data" of the given storage sector, writing
 * and reading it through the treasurer-aware value writer and reader. It also builds a preload
 * treasurer backed by a vault in the "etreasure" sub-sector.
 */
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Values;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

using Client.Core.Network;

public class PreloadResourceStorage(IPersistentStorage sector) : IPreloadResourceStorage
{
    public async ValueTask Write(Value value, ITreasurer treasurer)
    {
        await sector.WriteEntry("preload.data", async stream =>
        {
            var valueWriter = new ValueWriter(treasurer, stream);
            await value.Accept(valueWriter);
        });
    }

    public async ValueTask<IMaybe<Value>> Read(ITreasurer treasurer)
    {
        // A missing entry yields None, so reading before anything is written returns empty instead
        // of failing.
        if (!await sector.ContainsEntry("preload.data")) return new None<Value>();

        await using var stream = await sector.ReadEntry("preload.data");
        using var valueReader = new ValueReader(treasurer, stream);

        return new Some<Value>(valueReader.Read());
    }

    public async ValueTask<IPreloadTreasurer> CreatePreloadResourceTreasurer(
        ITreasureDownloadService treasureDownloadService)
    {
        var treasureVault = await TreasureVault.CreateVault(sector.Subsector("etreasure"));
        return new PreloadTreasurer(treasureDownloadService, treasureVault);
    }
}
