/*
 * Reads and saves treasures in one vault and fetches missing treasures through a download service,
 * which is handed that same vault.
 */
using Client.Core.Network;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using System.Runtime.CompilerServices;

namespace Client.Core.Storage;

public class Treasurer : ITreasurer, IReadonlyTreasurer
{
    private readonly ITreasureDownloadService _downloadService;
    protected readonly ITreasureVault Vault;

    public Treasurer(ITreasureDownloadService downloadService, ITreasureVault vault)
    {
        _downloadService = downloadService;
        Vault = vault;
    }

    public async Task<Stream> OpenTreasure(Treasure treasure)
    {
        return await Vault.OpenTreasure(treasure.Identity);
    }

    public async ValueTask<bool> ContainsTreasure(Treasure treasure)
    {
        return await Vault.VaultContains(treasure.Identity);
    }

    public async Task<Treasure> SaveTreasure(Func<Stream, ValueTask> writer, TreasureId id)
    {
        return await Vault.WriteTreasure(id, writer);
    }

    public async Task DownloadTreasure(ConnectorId connectorId, TreasureId treasureId, CancellationToken cancellationToken)
    {
        // A treasure already in the vault returns at once, without a call to the download service.
        if (await Vault.VaultContains(treasureId))
        {
            return;
        }

        // The vault is passed along so the download service can store the downloaded treasure
        // where this treasurer reads it.
        await _downloadService.DownloadTreasure(connectorId, treasureId, Vault, cancellationToken);
    }
}
