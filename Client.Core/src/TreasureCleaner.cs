/*
 * Clears the given treasures for an execution by fetching that execution's treasure vault and
 * delegating to its Comb.
 */
namespace Client.Core;

public class TreasureCleaner(Storage.IExecutionStorageManager storageManager) : ElbeRix.Flow.Engine.Context.ITreasureCleaner
{
    public async Task Comb(Glossary.ExecutionId executionId, IEnumerable<Glossary.TreasureId> treasures)
    {
        var vault = await storageManager.GetTreasureVault(executionId);
        await vault.Comb(treasures);
    }
}
