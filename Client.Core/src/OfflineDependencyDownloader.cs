/*
 * Brings offline preload data in line with the current client state. When preload apps exist, it
 * reloads variables and concurrently downloads each app plus its component dependencies. It then
 * builds the set of preload references to keep from those dependencies, reloads the preload
 * configuration, and deletes each stored preload reference, with its resource storage, that is
 * neither kept nor holding a resource used by a running or queued job. Finally stale failures
 * outside the kept set are dropped and listeners are told preload applications changed.
 */
using System.Linq;
using Client.Glossary;
using Client.Core.Applications;
using Client.Core.Execution;
using Client.Core.Storage;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class OfflineDependencyDownloader : IOfflineDependencyDownloader
{
    private readonly IClientStateContainer _clientStateContainer;
    private readonly IReloadService _reloadService;
    private readonly ILibraryItemDownloadService _libraryItemDownloadService;
    private readonly IPreloadConfigurationService _preloadConfigurationService;
    private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;
    private readonly IPreloadProcessStatusManager _preloadProcessStatusManager;
    private readonly IJobStateReader _jobStateReader;
    private readonly IPreloadStorageProvider _preloadStorageProvider;
    private readonly IPreloadApplicationChangedPublisher _preloadApplicationChangedPublisher;

    public OfflineDependencyDownloader(IClientStateContainer clientStateContainer, IReloadService reloadService, 
        ILibraryItemDownloadService libraryItemDownloadService, IPreloadConfigurationService preloadConfigurationService,
        IQueuedExecutionStorageManager queuedExecutionStorageManager, IPreloadProcessStatusManager preloadProcessStatusManager,
        IJobStateReader jobStateReader, IPreloadStorageProvider preloadStorageProvider, IPreloadApplicationChangedPublisher preloadApplicationChangedPublisher)
    {
        _clientStateContainer = clientStateContainer;
        _reloadService = reloadService;
        _libraryItemDownloadService = libraryItemDownloadService;
        _preloadConfigurationService = preloadConfigurationService;
        _queuedExecutionStorageManager = queuedExecutionStorageManager;
        _preloadProcessStatusManager = preloadProcessStatusManager;
        _jobStateReader = jobStateReader;
        _preloadStorageProvider = preloadStorageProvider;
        _preloadApplicationChangedPublisher = preloadApplicationChangedPublisher;
    }
    
    public async Task DownloadOfflineDependencies(CancellationToken cancellationToken)
    {
        // Without a client state nothing is downloaded or cleaned up.
        if (!_clientStateContainer.TryGetState().TryGetValue(out var state))
        {
            return;
        }

        var appsWithPreloadDataAndPackageId = state.FindPreloadApps();
        if (appsWithPreloadDataAndPackageId.Count != 0)
        {
            await _reloadService.ReloadVariables(_clientStateContainer, cancellationToken);
            // Each app contributes itself followed by its components; deduplication by library
            // item id and cache key keeps the first, so two apps sharing component X at the same
            // version download it once, under the first app's package id.
            await Task.WhenAll(appsWithPreloadDataAndPackageId
                .SelectMany(pair => new LibraryItemReference(pair.App, pair.PackageId)
                    .Yield()
                    .Concat(GetDependenciesOfApp(pair.App.ComponentVersions, pair.App.AppId, pair.PackageId)))
                .DistinctBy(c => (c.LibraryItemId, c.ContentKey.CacheKey))
                .Select(d => _libraryItemDownloadService.TryDownloadLibraryItem(d.LibraryItemId, d.ContentKey, d.PackageId, cancellationToken)));
        }

        // Only component dependencies form keep references, keyed by parent app, component id and
        // version; when no preload apps exist this set is empty, so cleanup keeps only references
        // whose resources jobs still use.
        var keepReferences = appsWithPreloadDataAndPackageId
            .SelectMany(x => GetDependenciesOfApp(x.App.ComponentVersions, x.App.AppId, x.PackageId))
            .Select(x => new PreloadReference(x.AppId, new AppId(x.LibraryItemId), new AppVersion(x.ContentKey.Version.Value)))
            .ToHashSet();
        await _preloadConfigurationService.Reload();

        var usedResourceIdsInRunningJobs = GetUsedPreloadResourcesByRunningJobs();
        var usedResourceIdsInQueuedJobs = await _queuedExecutionStorageManager.GetAllReferencedPreloadResourceIds().ToListAsync(cancellationToken);
        // Resource ids in use by running and by queued jobs are merged, so either kind of job
        // protects a reference.
        await RemoveDeadPreloadReferences(keepReferences, usedResourceIdsInRunningJobs.Union(usedResourceIdsInQueuedJobs).ToHashSet());
        
        _preloadProcessStatusManager.RemoveStaleFailures(keepReferences);
        _preloadApplicationChangedPublisher.PublishPreloadApplicationsChanged();
    }

    private static IEnumerable<LibraryItemReference> GetDependenciesOfApp(IReadOnlyDictionary<AppId, AppVersion> components, AppId appId, ApplicationPackageId packageId)
    {
        // Each dictionary entry maps a component's app id to its version, which becomes the
        // content key; the parent app id and package id are attached to every entry.
        return components.Select(dependency => new LibraryItemReference(new LibraryItemId(dependency.Key), dependency.Value.ToContentKey().To<LibraryItemContentKey>(), appId, packageId));
    }

    private HashSet<PreloadResourceId> GetUsedPreloadResourcesByRunningJobs()
    {
        return _jobStateReader.GetStorageState().LocalJobs.Values
            .SelectMany(l => l.PreloadResourceIdByVariableName.Select(s => s.Value))
            .ToHashSet();
    }
    
    private async Task RemoveDeadPreloadReferences(HashSet<PreloadReference> keepReferences, HashSet<PreloadResourceId> keepResourceIds)
    {
        var preloadStateStorage = _preloadStorageProvider.GetPreloadStateStorage();
        
        // No stored state collection means there is nothing to remove.
        if (!(await preloadStateStorage.ReadStateCollection()).TryGetValue(out var collection))
            return;

        foreach (var (preloadReference, state) in collection.PreloadStates)
        {
            // A single resource id in use is enough to keep the whole reference and all its
            // resources.
            if (keepReferences.Contains(preloadReference) || keepResourceIds.Overlaps(state.ResourceIds))
            {
                continue;
            }

            await preloadStateStorage.RemovePreloadReference(preloadReference);
            foreach (var resourceId in state.ResourceIds)
            {
                await _preloadStorageProvider.DeletePreloadResourceStorage(resourceId);
            }
        }
    }

    private readonly record struct LibraryItemReference(LibraryItemId LibraryItemId, LibraryItemContentKey ContentKey, AppId AppId, ApplicationPackageId PackageId)
    {
        /// <summary>
        /// Builds the reference for the app itself, using its own id as both the library item id
        /// and the app id.
        /// </summary>
        public LibraryItemReference(App app, ApplicationPackageId packageId) : this(new LibraryItemId(app.AppId), app.ContentKey.To<LibraryItemContentKey>(), app.AppId, packageId)
        {
        }
    }
}
