/*
 * Runs the machine workflow behind a preload reference, stores its output as a new preload
 * resource and records it in the preload state, reporting progress through the status manager. The
 * public entry points skip apps without preload and references already being processed, then call
 * Process. Process maps the outcome to CompleteProcess and publishes an application change. Each
 * run writes under a fresh resource id, so the state moves to the new data only after it is fully
 * written. Afterwards, older resource ids for the same reference that no running job or queued
 * execution references are removed from the state and deleted.
 */
using Client.Core.Error;
using Client.Core.Execution;
using Client.Core.Network;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class PreloadProcesser : IPreloadProcesser
{
    private readonly IPreloadProcessStatusManager _preloadProcessStatusManager;
    
    private readonly IPreloadApplicationChangedPublisher _preloadApplicationChangedPublisher;
    
    private readonly IAppSupplier _appSupplier;
    
    private readonly IPreloadStorageProvider _preloadStorageProvider;
    
    private readonly ITreasureDownloadService _treasureDownloadService;
    
    private readonly IExecutionService _executionService;
    
    private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;
    
    private readonly IJobStateReader _jobStateReader;

    private readonly TimeProvider _timeProvider;

    public PreloadProcesser(
        IPreloadProcessStatusManager preloadProcessStatusManager,
        IPreloadApplicationChangedPublisher preloadApplicationChangedPublisher,
        IAppSupplier appSupplier,
        IPreloadStorageProvider preloadStorageProvider,
        ITreasureDownloadService treasureDownloadService,
        IExecutionService executionService,
        IQueuedExecutionStorageManager queuedExecutionStorageManager,
        IJobStateReader jobStateReader,
        TimeProvider timeProvider)
    {
        _preloadProcessStatusManager = preloadProcessStatusManager;
        _preloadApplicationChangedPublisher = preloadApplicationChangedPublisher;
        _appSupplier = appSupplier;
        _preloadStorageProvider = preloadStorageProvider;
        _treasureDownloadService = treasureDownloadService;
        _executionService = executionService;
        _queuedExecutionStorageManager = queuedExecutionStorageManager;
        _jobStateReader = jobStateReader;
        _timeProvider = timeProvider;
    }

    public async Task StartProcessingPreloadResourcesForApps(IEnumerable<(App App, ApplicationPackageId AppPackageId, PreloadReference PreloadReference)> preloadReferencesWithAppId, CancellationToken cancellationToken)
    {
        // StartProcess runs inside the filter while Task.WhenAll enumerates the sequence, so a
        // reference listed twice starts once: the second call returns false and that entry is
        // dropped.
        await Task.WhenAll(preloadReferencesWithAppId
            .Where(x => x.App.HasPreload)
            .Where(x => _preloadProcessStatusManager.StartProcess(x.App, x.PreloadReference))
            .Select(x => Process(x.App, x.AppPackageId, x.PreloadReference, cancellationToken)));
    }

    public async Task StartProcessingPreloadResource(App app, ApplicationPackageId packageId, PreloadReference preloadReference, CancellationToken cancellationToken)
    {
        if (!app.HasPreload)
        {
            return;
        }
        
        if (_preloadProcessStatusManager.StartProcess(app, preloadReference))
        {
            await Process(app, packageId, preloadReference, cancellationToken);
        }
    }

    private async Task Process(App app, ApplicationPackageId packageId, PreloadReference preloadReference, CancellationToken cancellationToken)
    {
        // Cancellation skips FinishProcess, so the reference stays pending in the status manager
        // and nothing is published. Any other exception is recorded as the reference's latest
        // failure.
        try
        {
            await ProcessPreloadReference(app, packageId, preloadReference, cancellationToken);
            
            // This is also reached when ProcessPreloadReference returns early because the app
            // cannot be supplied, and that case is reported as a success.
            FinishProcess(app, preloadReference, new None<Exception>());
        }
        catch (OperationCanceledException)
        {

        }
        catch (Exception ex)
        {
            FinishProcess(app, preloadReference, ex.ToSome<Exception>());
        }
    }

    private void FinishProcess(App app, PreloadReference preloadReference, IMaybe<Exception> exception)
    {
        // Skips completion and publishing when the reference is no longer pending, such as after
        // the status manager was reset during the run.
        if (!_preloadProcessStatusManager.IsProcessingForReference(preloadReference))
        {
            return;
        }

        _preloadProcessStatusManager.CompleteProcess(app, preloadReference, exception);
        _preloadApplicationChangedPublisher.PublishPreloadApplicationsChanged();
    }

    private async Task ProcessPreloadReference(App app, ApplicationPackageId appPackageId, PreloadReference preloadReference, CancellationToken cancellationToken)
    {
        if (!(await _appSupplier.GetApp(preloadReference.ComponentId, preloadReference.ComponentVersion.ToContentKey(), appPackageId)).TryGetValue(out var componentWorkflow))
        {
            return;
        }
        
        // A workflow with any UserStep is rejected before anything is written, and Process records
        // the exception as the reference's failure.
        if (componentWorkflow.AllSteps.OfType<UserStep>().Any())
        {
            throw new PreloadResourceContainsUserStepException("The local data resource is invalid as it contains a user step.");
        }
        
        // A new id for each run leaves the previous resource intact and readable while this one is
        // written.
        var resourceId = new PreloadResourceId(Guid.NewGuid());
        var preloadResourceStorage = _preloadStorageProvider.GetPreloadResourceStorage(resourceId);
        var stateSaved = false;
        try
        {
            var treasurer = await preloadResourceStorage.CreatePreloadResourceTreasurer(_treasureDownloadService);
            var result = await _executionService.ExecuteMachineWorkflowExecutionWithResult(
                appPackageId, 
                app.ComponentVersions.ToDictionary(), 
                componentWorkflow, 
                treasurer, 
                cancellationToken);
        
            var resultValue = result?.Value;
            if (resultValue == null)
            {
                throw new PreloadResourceNotDownloadedException(string.Empty);
            }
            
            // Passes the identities of every binary found in the result value to the treasurer
            // before the value is written.
            var binaries = await resultValue.FindBinaries().Select(x => x.Identity).ToListAsync(cancellationToken);
            await treasurer.Comb(binaries);

            await preloadResourceStorage.Write(resultValue, treasurer);
        
            // The state is stamped with the current local time from the injected TimeProvider, and
            // only after the resource has been fully written.
            var newState = new PreloadUpdateState(preloadReference, _timeProvider.GetLocalNow(), resourceId);
            var preloadStateStorage = _preloadStorageProvider.GetPreloadStateStorage();
            await preloadStateStorage.AddOrUpdateState(newState);
            // Set right after the state is saved, so that a failure in the cleanup below does not
            // delete the resource the state now points at. That failure is still rethrown.
            stateSaved = true;

            await RemoveUnusedStalePreloadResources(preloadStateStorage, preloadReference, resourceId);
        }
        catch
        {
            // Any failure before the state is saved, including cancellation, removes the partially
            // written resource; the state only ever points at resources written in full.
            if (!stateSaved)
            {
                await _preloadStorageProvider.DeletePreloadResourceStorage(resourceId);
            }
            throw;
        }
    }

    private async ValueTask RemoveUnusedStalePreloadResources(IPreloadStateStorage preloadStateStorage, PreloadReference preloadReference, PreloadResourceId resourceId)
    {
        // There is nothing to clean when the state is missing or lists at most one resource id.
        if (!(await preloadStateStorage.ReadStateCollection()).TryGetValue(out var stateCollection) ||
            !stateCollection.PreloadStates.TryGetValue(preloadReference, out var state) ||
            state.ResourceIds.Count <= 1)
        {
            return;
        }
        
        // Example: the state holds ids A, B and C, with C just written, A held by a queued
        // execution and none held by running jobs, so only B is removed.
        var potentiallyStaleResourceIds = state.ResourceIds.ExceptElement(resourceId);
        var usedResourceIdsInRunningJobs = GetUsedPreloadResourcesByRunningJobs();
        var preloadResourceIdsInUse = await _queuedExecutionStorageManager.GetAllReferencedPreloadResourceIds().ToListAsync();
        var usedResourceIds = usedResourceIdsInRunningJobs.Union(preloadResourceIdsInUse).ToHashSet();
        var unusedStaleResourceIds = potentiallyStaleResourceIds
            .Where(id => !usedResourceIds.Contains(id))
            .ToList();
                
        if (unusedStaleResourceIds.Count == 0)
        {
            return;
        }
                
        // State references are removed before the storage is deleted, so the state never lists a
        // resource whose storage is gone.
        await preloadStateStorage.RemovePreloadResourceReferences(preloadReference, unusedStaleResourceIds);

        foreach (var unusedResourceId in unusedStaleResourceIds)
        {
            await _preloadStorageProvider.DeletePreloadResourceStorage(unusedResourceId);
        }
    }
    
    /// <summary>
    /// Collects the preload resource ids held under any variable name by every local job in the
    /// current job storage state.
    /// </summary>
    private HashSet<PreloadResourceId> GetUsedPreloadResourcesByRunningJobs()
    {
        return _jobStateReader.GetStorageState()
            .LocalJobs
            .Values
            .SelectMany(l => l.PreloadResourceIdByVariableName.Select(s => s.Value))
            .ToHashSet();
    }
}
