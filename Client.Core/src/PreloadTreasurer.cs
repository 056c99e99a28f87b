/*
 * Treasurer that also serves as the preload treasurer; Comb passes the given treasure ids straight
 * to the vault's Comb and awaits it.
 */
using Client.Core.Network;
using Client.Core.Storage;
using Client.Glossary;

using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core;

public class PreloadTreasurer : Treasurer, IPreloadTreasurer
{
    public PreloadTreasurer(
        ITreasureDownloadService treasureDownloadService,
        ITreasureVault vault) : base(treasureDownloadService, vault)
    {
    }

    public async Task Comb(IEnumerable<TreasureId> treasureIds)
    {
        await Vault.Comb(treasureIds);
    }
}
