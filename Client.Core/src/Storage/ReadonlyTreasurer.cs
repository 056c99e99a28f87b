/*
 * Gives read-only access to stored treasures by forwarding each call to the treasure vault with
 * the treasure's identity. It either opens a stream on the stored entry or checks whether that
 * entry exists.
 */
using Client.Core.Network;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using System.Runtime.CompilerServices;

namespace Client.Core.Storage;

public class ReadonlyTreasurer : IReadonlyTreasurer
{
    protected readonly ITreasureVault Vault;

    public ReadonlyTreasurer(ITreasureVault vault)
    {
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
}
