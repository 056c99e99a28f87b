/*
 * Keeps one treasure vault per execution id in a concurrent dictionary, creating each vault on
 * demand from storage that the caller supplies. Vaults removed through RemoveAllExcept are also
 * cleared, while Remove and ClearVaults only drop them from the dictionary.
 */
using System.Collections.Concurrent;
using Client.Glossary;
using ElbeRix.Framework.Storage;

namespace Client.Core.Storage;

public class TreasureVaultProvider : ITreasureVaultProvider
{
    private readonly ConcurrentDictionary<ExecutionId, ITreasureVault> _executionVaults = new ConcurrentDictionary<ExecutionId, ITreasureVault>();

    private TreasureVaultProvider()
    {
        // no-op
    }

    public async ValueTask RemoveAllExcept(ISet<ExecutionId> executions)
    {
        IEnumerable<ExecutionId> toRemove = _executionVaults.Keys.Where(x => !executions.Contains(x));
        foreach (ExecutionId executionId in toRemove)
        {
            // A vault is cleared only by the caller whose TryRemove succeeded, so concurrent calls
            // do not clear the same vault twice.
            if (_executionVaults
                .TryRemove(executionId, out ITreasureVault? treasureVault))
            {
                await treasureVault.ClearVault();
            }
        }
    }

    public void Remove(ExecutionId executionId)
    {
        _executionVaults.TryRemove(executionId, out _);
    }

    public void ClearVaults()
    {
        _executionVaults.Clear();
    }

    public async ValueTask<ITreasureVault> MakeOrGet(ExecutionId executionId, Func<ExecutionId, IPersistentStorage> createStorageFunc)
    {
        if (_executionVaults.TryGetValue(executionId, out ITreasureVault? value))
        {
            return value;
        }

        // Two concurrent calls may both create a vault. GetOrAdd keeps whichever was stored first
        // and returns it, so both callers get the same instance.
        ITreasureVault vault = await TreasureVault.CreateVault(createStorageFunc(executionId));
        return _executionVaults.GetOrAdd(executionId, vault);
    }

    public static ValueTask<ITreasureVaultProvider> Create()
    {
        return new ValueTask<ITreasureVaultProvider>(new TreasureVaultProvider());
    }
}
