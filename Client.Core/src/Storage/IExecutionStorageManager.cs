/*
 * Creates and cleans up storage for each execution. This covers state storage, treasure vaults
 * keyed by execution id, and treasurers that map variable names to preload resources over a
 * read-only or inbox treasurer.
 */
using Client.Glossary;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core.Storage;

public interface IExecutionStorageManager
{
    ValueTask<IExecutionStateStorage> CreateStateStorage(ExecutionId executionId);
    ValueTask<ITreasurer> CreateExecutionTreasurer(ExecutionId executionId, IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName, IReadonlyTreasurer readonlyTreasurer);
    /// <summary>
    /// Unlike the execution treasurer, this takes no execution id, and it layers the preload
    /// resources over an inbox treasurer.
    /// </summary>
    ValueTask<ITreasurer> CreateInboxTasksExecutionTreasurer(IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName, IInboxTreasurer inboxTreasurer);
    ValueTask<ITreasureVault> GetTreasureVault(ExecutionId executionId);
    ValueTask Clean();
    ValueTask DeleteCurrentSession();
    ValueTask CleanupExecutionAndTreasures(ExecutionId executionId);
}
