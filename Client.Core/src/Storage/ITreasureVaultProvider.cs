/*
 * Creates or returns a vault per execution id, using a supplied factory for its persistent
 * storage. Vaults can be removed one at a time, selectively, or all at once.
 */
using Client.Glossary;
using ElbeRix.Framework.Storage;

namespace Client.Core.Storage;

public interface ITreasureVaultProvider
{
    ValueTask RemoveAllExcept(ISet<ExecutionId> executions);
    void Remove(ExecutionId executionId);
    ValueTask<ITreasureVault> MakeOrGet(ExecutionId executionId, Func<ExecutionId, IPersistentStorage> createStorageFunc);
    void ClearVaults();
}
