/*
 * Lays out per-session storage for executions and their treasure vaults, and cleans it up.
 * Execution state sits under sessions/<session path>/execs/<short guid> and treasure storage under
 * sessions/<session path>/etreasure/<short guid>, with the session path looked up again on each
 * call. Treasurers combine read-only preload treasurers with either a vault-backed treasurer or an
 * inbox treasurer. Clean gathers the execution ids still referenced by jobs or queued executions,
 * then drops treasure vaults and execution folders for all other ids.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using Client.Core.Execution;
using Client.Core.Network;
using Client.Core.Session;
using Client.Glossary;
using Engine.Parser.Syntax.Tokens;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Storage;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Framework.Util;
using ElbeRix.Framework;
using Engine.Scripting2;

namespace Client.Core.Storage
{
    public class ExecutionStorageManager : IExecutionStorageManager
    {
        /// <summary>
        /// These are factories called at each use rather than fixed instances, and either may yield
        /// None.
        /// </summary>
        private readonly Func<IMaybe<ISessionStateReader>> _getSessionStateReader;
        private readonly Func<IMaybe<IJobStateContainer>> _getJobStateContainer;
        private readonly IPersistentStorage _rootStorage;
        private readonly ITreasureVaultProvider _treasureVaultProvider;
        private readonly ITreasureDownloadService _treasureDownloadService;
        private readonly IPreloadStorageProvider _preloadStorageProvider;
        private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;

        public ExecutionStorageManager(
            Func<IMaybe<ISessionStateReader>> getSessionStateReader,
            Func<IMaybe<IJobStateContainer>> getJobStateContainer,
            IPersistentStorage rootStorage,
            ITreasureVaultProvider treasureVaultProvider,
            ITreasureDownloadService treasureDownloadService,
            IPreloadStorageProvider preloadStorageProvider, IQueuedExecutionStorageManager queuedExecutionStorageManager)
        {
            _getSessionStateReader = getSessionStateReader;
            _getJobStateContainer = getJobStateContainer;
            _rootStorage = rootStorage;
            _treasureVaultProvider = treasureVaultProvider;
            _treasureDownloadService = treasureDownloadService;
            _preloadStorageProvider = preloadStorageProvider;
            _queuedExecutionStorageManager = queuedExecutionStorageManager;
        }

        private IPersistentStorage GetRootStorage()
        {
            return _rootStorage.Subsector("sessions").Subsector(GetSessionPathKey());
        }

        private string GetSessionPathKey()
        {
            // A missing reader and a reader without session state both fall back to the empty key
            // instead of failing.
            if (!_getSessionStateReader().TryGetValue(out var reader) || !reader.GetState().TryGetValue(out var session))
            {
                return string.Empty;
            }

            return session.ToPath();
        }

        private IPersistentStorage GetExecutionsSubSector() => GetRootStorage().Subsector("execs");
        /// <summary>
        /// Uses ToShortGuid, the same form that Clean and CleanupExecutionAndTreasures use to match
        /// and delete these folders.
        /// </summary>
        private IPersistentStorage CreateExecutionSubSector(ExecutionId executionId) => GetExecutionsSubSector().Subsector(executionId.Value.ToShortGuid());
        
        public ValueTask<IExecutionStateStorage> CreateStateStorage(ExecutionId executionId)
        {
            return ValueTask.FromResult<IExecutionStateStorage>(new ExecutionStateStorage(CreateExecutionSubSector(executionId)));
        }

        public async ValueTask<ITreasurer> CreateExecutionTreasurer(
            ExecutionId executionId,
            IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName,
            IReadonlyTreasurer readonlyTreasurer)
        {
            // Use LINQ to dynamically gather PreloadTreasurers
            var treasurerList = new List<IReadonlyTreasurer>(await preloadResourceIdByVariableName.Values
                .ToAsyncEnumerable()
                .SelectAwaitWithoutCancellation(async id =>
                {
                    // One preload treasurer is built per dictionary value, so a resource id mapped
                    // from two variable names yields two treasurers.
                    var storage = _preloadStorageProvider.GetPreloadResourceStorage(id);
                    return await storage.CreatePreloadResourceTreasurer(_treasureDownloadService);
                })
                .ToListAsync());
            

            // The caller's read-only treasurer goes last in the list, after all preload
            // treasurers.
            if (readonlyTreasurer != null)
            {
                treasurerList.Add(readonlyTreasurer);
            }

            IReadOnlyList<IReadonlyTreasurer> readonlyTreasurers = treasurerList;

            // Writes go to a Treasurer backed by this execution's vault, which is obtained or
            // created through GetTreasureVault.
            return new ExecutionTreasurer(readonlyTreasurers, new Treasurer(_treasureDownloadService, await GetTreasureVault(executionId)));
        }
        
        public async ValueTask<ITreasurer> CreateInboxTasksExecutionTreasurer(
            IReadOnlyDictionary<string, PreloadResourceId> preloadResourceIdByVariableName,
            IInboxTreasurer inboxTreasurer)
        {
            // Use LINQ to dynamically gather PreloadTreasurers
            var treasurerList = new List<IReadonlyTreasurer>(await preloadResourceIdByVariableName.Values
                .ToAsyncEnumerable()
                .SelectAwaitWithoutCancellation(async id =>
                {
                    var storage = _preloadStorageProvider.GetPreloadResourceStorage(id);
                    return await storage.CreatePreloadResourceTreasurer(_treasureDownloadService);
                })
                .ToListAsync());
            

            // Unlike CreateExecutionTreasurer, this makes no vault: the inbox treasurer fills the
            // second slot, and no extra read-only treasurer is appended.
            return new ExecutionTreasurer(treasurerList, inboxTreasurer);
        }

        /// <summary>
        /// Keys of the stored local jobs, or empty when the job container factory gives None.
        /// </summary>
        private IEnumerable<ExecutionId> ActiveJobExecutionIds 
            => _getJobStateContainer().Select(c => c.GetStorageState().LocalJobs.Select(j => j.Key))
                .OtherwiseEmpty();
        
        private async Task<IEnumerable<ExecutionId>> GetExecutionIdsWithTreasuresReferencedByQueuedExecutions()
            => (await _queuedExecutionStorageManager.GetAllExecutionIdsWithReferencedTreasures()).Keys;

        private async Task<IEnumerable<ExecutionId>> GetExecutionIdsCreatedForIncompleteQueuedExecutions()
        {
            var executionIds = new List<ExecutionId>();
            await foreach (var queuedExecutionGroup in _queuedExecutionStorageManager.GetAllQueuedExecutionGroups())
            {
                executionIds.AddRange(queuedExecutionGroup.QueuedExecutions
                    .Where(x => x.Status != QueuedExecutionStatus.Completed)
                    .Select(x => new ExecutionId(x.Id.Value)));
            }

            return executionIds;
        }

        public async ValueTask Clean()
        {
            var activeExecutionIds = ActiveJobExecutionIds; // execution-ids of jobs, in a non-final state
            var executionIdsForQueuedExecutions = await GetExecutionIdsWithTreasuresReferencedByQueuedExecutions();

            var executionIdsWithReferencedTreasures = activeExecutionIds.Concat(executionIdsForQueuedExecutions); // execution-ids of jobs and queued executions

            var queuedExecutionIds = await GetExecutionIdsCreatedForIncompleteQueuedExecutions(); // execution-ids of queued executions, to preserve folders to Subtask execution state containers
            // ToHashSet collapses ids that come from more than one source; for example, a job id
            // that is also referenced by a queued execution is kept once.
            var executionsToKeep = executionIdsWithReferencedTreasures.Concat(queuedExecutionIds).ToHashSet();

            // Treasure vaults are pruned before the execution folders, and both steps use the same
            // keep set.
            await _treasureVaultProvider.RemoveAllExcept(executionsToKeep);
            
            var shortenExecutions = executionsToKeep.Select(x => x.Value.ToShortGuid()).ToList();
            // The predicate compares each subsector id's string form with the short-guid forms of
            // the kept ids, so it holds only for folders named in ToShortGuid form.
            await GetExecutionsSubSector().CombSubsectors(id => shortenExecutions.Contains(id.ToString()));
        }

        public ValueTask<ITreasureVault> GetTreasureVault(ExecutionId executionId)
        {
            // CreateTreasureStorage is passed to the provider as the way to build storage for an
            // id, which places the vault under the current session's etreasure sector.
            return _treasureVaultProvider.MakeOrGet(executionId, CreateTreasureStorage);
        }
        
        private IPersistentStorage CreateTreasureStorage(ExecutionId executionId)
            => GetTreasureSubSector().Subsector(executionId.Value.ToShortGuid());

        private IPersistentStorage GetTreasureSubSector() => GetRootStorage().Subsector("etreasure");
        
        public ValueTask DeleteCurrentSession()
        {
            // Removes the whole subtree of the current session, including both its execs and
            // etreasure sectors.
            return _rootStorage.Subsector("sessions").DeleteSubsector(GetSessionPathKey());
        }

        public async ValueTask CleanupExecutionAndTreasures(ExecutionId executionId)
        {
            // The provider drops its vault for the id first; then the execution state folder and
            // the treasure folder under the current session are deleted.
            _treasureVaultProvider.Remove(executionId);
            await GetExecutionsSubSector().DeleteSubsector(executionId.Value.ToShortGuid());
            await GetTreasureSubSector().DeleteSubsector(executionId.Value.ToShortGuid());
        }
    }
    
}
