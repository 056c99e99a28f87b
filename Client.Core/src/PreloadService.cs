/*
 * Answers whether an app's preload resources are being processed, have failed, are still unstored
 * or have expired, and starts their processing. The configuration service supplies the preload
 * references and configurations of each app. The process status manager reports live processing
 * and failures. The persisted state collection shows which references have been stored, and the
 * expiration checker decides expiry. Processing requests resolve apps from the client state and
 * pass them, with a token from the cancellation querist, to the processer. The constructor
 * subscribes to the status manager's change event and re-raises it as two events until Dispose
 * removes the handler.
 */
using Client.Core.Storage;
using Client.Glossary;

using ElbeRix.Framework.Util;

namespace Client.Core;

public sealed class PreloadService : IPreloadService, IDisposable
{
    /// <summary>
    /// Raised on every status change from the manager, with the reference and whether it is now
    /// processing.
    /// </summary>
    public event EventHandler<(PreloadReference reference, bool isPreloading)>? OnPreloadReferenceChanged;
    /// <summary>
    /// Raised only for changes that report processing has stopped; it forwards the manager's
    /// sender, not this service, along with the app from the event args.
    /// </summary>
    public event EventHandler<App>? OnPreloadAppProcessCompleted;

    private readonly IPreloadConfigurationService _configurationService;
    private readonly IPreloadProcessStatusManager _processStatusManager;
    private readonly IClientStateContainer _clientStateContainer;
    private readonly IPreloadStateStorageReader _preloadStateStorageReader;
    private readonly IPreloadExpirationChecker _expirationChecker;
    private readonly IPreloadProcesser _preloadProcesser;
    private readonly ICancellationStateQuerist _cancellationStateQuerist;

    public PreloadService(
        IPreloadConfigurationService configurationService,
        IPreloadProcessStatusManager processStatusManager,
        IClientStateContainer clientStateContainer,
        IPreloadStateStorageReader preloadStateStorageReader,
        IPreloadExpirationChecker expirationChecker,
        IPreloadProcesser preloadProcesser,
        ICancellationStateQuerist cancellationStateQuerist)
    {
        _configurationService = configurationService;
        _processStatusManager = processStatusManager;
        _clientStateContainer = clientStateContainer;
        _preloadStateStorageReader = preloadStateStorageReader;
        _expirationChecker = expirationChecker;
        _preloadProcesser = preloadProcesser;
        _cancellationStateQuerist = cancellationStateQuerist;

        // This subscription makes the status manager hold a reference to this service until
        // Dispose unsubscribes.
        _processStatusManager.OnPreloadProcessChanged += OnProcessedChanged;
    }

    public async ValueTask<bool> IsProcessingPreloadResourcesForApp(AppVersionReference reference)
    {
        var references = await _configurationService.GetPreloadReferencesOfApp(reference);
        // An app with no preload references gives false, since Any over an empty sequence is
        // false.
        return references.Any(preloadReference => _processStatusManager.IsProcessingForReference(preloadReference));
    }

    public bool IsProcessingPreloadResource(PreloadReference preloadReference) => _processStatusManager.IsProcessingForReference(preloadReference);

    public IMaybe<Exception> GetPreloadResourceFailure(PreloadReference preloadReference) => _processStatusManager.TryGetFailureOfReference(preloadReference);

    public async ValueTask<bool> HasAnyPreloadResourceFailedForApp(AppVersionReference reference)
    {
        var references = await _configurationService.GetPreloadReferencesOfApp(reference);
        // A reference counts as failed when the manager holds a failure for it; an app without
        // references gives false.
        return references.Any(preloadReference => _processStatusManager.TryGetFailureOfReference(preloadReference).IsSome());
    }

    public bool HasAnyPreloadResourcesFailed() => _processStatusManager.HasAnyFailures();

    public async ValueTask<bool> HasAnyPreloadResourcesToProcess()
    {
        var apps = _clientStateContainer.GetState().FindPreloadApps();
        // When no collection has been stored, a collection from PreloadStateCollection.Create is
        // used in its place.
        var stateCollection = (await _preloadStateStorageReader.ReadStateCollection()).Otherwise(PreloadStateCollection.Create);

        foreach (var (app, _) in apps)
        {
            // Stops at the first app that still has an unstored reference, so later apps are not
            // queried.
            if (await HasAnyPreloadResourcesToProcessForApp(stateCollection, new(app.AppId, app.VersionId)))
                return true;
        }

        return false;
    }

    private async ValueTask<bool> HasAnyPreloadResourcesToProcessForApp(PreloadStateCollection collection, AppVersionReference reference)
    {
        var references = await _configurationService.GetPreloadReferencesOfApp(reference);
        // A reference counts as handled if it has any entry in the collection, whatever that entry
        // holds. The result is true when at least one is missing, and false for an app with no
        // references.
        return !references.All(preloadReference => collection.PreloadStates.TryGetValue(preloadReference, out var _));
    }

    public bool IsProcessingAnyPreloadResources() => _processStatusManager.IsProcessingAny();

    public async ValueTask<bool> IsPreloadResourceExpired(AppVersionReference appVersionReference, PreloadReference preloadReference)
    {
        var resourceConfiguration = await _configurationService.GetPreloadResourceConfiguration(
            appVersionReference,
            preloadReference);

        // A reference with no configuration for this app is reported as not expired.
        if (!resourceConfiguration.TryGetValue(out var configuration))
            return false;

        // Any result other than zero from the checker counts as expired.
        return (await _expirationChecker.HasAnyExpired([(preloadReference, configuration)])) != 0;
    }

    public async ValueTask<bool> IsAnyPreloadResourceExpiredForApp(AppVersionReference reference)
    {
        var configurationsByReference = await _configurationService.GetPreloadResourceConfigurationsByReferenceOfApp(reference);
        // The dictionary entries become (reference, configuration) pairs, so one checker call
        // covers the whole app.
        return (await _expirationChecker.HasAnyExpired(configurationsByReference.Select(x => (x.Key, x.Value)).ToList())) != 0;
    }

    public async ValueTask<bool> HasAnyPreloadResourceExpired()
    {
        var apps = _clientStateContainer.GetState().FindPreloadApps();
        // Only apps found by FindPreloadApps are checked, and the first app with an expired
        // resource ends the loop.
        foreach (var (app, _) in apps)
        {
            if (await IsAnyPreloadResourceExpiredForApp(new(app.AppId, app.VersionId)))
                return true;
        }

        return false;
    }

    public async ValueTask<IMaybe<DateTimeOffset>> GetExpirationTime(AppVersionReference appReference, PreloadReference preloadReference)
    {
        var resourceConfiguration = await _configurationService.GetPreloadResourceConfiguration(
            appReference,
            preloadReference);

        // Without a configuration there is nothing to compute an expiry from, so None is returned.
        if (!resourceConfiguration.TryGetValue(out var configuration))
            return new None<DateTimeOffset>();

        return await _expirationChecker.GetExpirationTime(preloadReference, configuration);
    }

    public async ValueTask<IMaybe<DateTimeOffset>> GetNextExpirationTime()
    {
        // Takes the configurations of all references rather than one app's, so the result spans
        // every app.
        var configurationsByReference = await _configurationService.GetPreloadConfigurationsByReference();

        return await _expirationChecker.GetNextExpirationTime(configurationsByReference);
    }

    public async ValueTask<bool> HasProcessedAllResources(AppVersionReference reference)
    {
        var preloadReferences = (await _configurationService.GetPreloadReferencesOfApp(reference)).ToList();
        // An app without preload references counts as fully processed, even when no state
        // collection was ever stored.
        if (preloadReferences.Count == 0)
            return true;

        // Here a missing stored collection means not processed, unlike
        // HasAnyPreloadResourcesToProcess, which substitutes a created collection.
        return (await _preloadStateStorageReader.ReadStateCollection()).TryGetValue(out var stateCollection)
               && preloadReferences.All(pr => stateCollection.PreloadStates.ContainsKey(pr));
    }

    public async Task ProcessPreloadResourcesForApps(IEnumerable<AppVersionPackageReference> appReferences)
    {
        // The same token covers both collecting the references and the processing started
        // afterwards.
        var cancellationToken = _cancellationStateQuerist.GetToken();
        // Without client state no processing is started and the task completes.
        if (!_clientStateContainer.TryGetState().TryGetValue(out var clientState))
            return;

        // Each requested app is expanded into one (app, packageId, reference) tuple per preload
        // reference, keeping the package id from the request. The tuples are all collected before
        // processing starts.
        var fetchedReferences = await FetchApps(clientState, appReferences)
            .ToAsyncEnumerable()
            .SelectMany(async (appWithPackageId, _) =>
            {
                var (app, packageId) = appWithPackageId;
                return (await _configurationService.GetPreloadReferencesOfApp(new(app.AppId, app.VersionId)))
                    .Select(reference => (app, packageId, reference));
            })
            .ToListAsync(cancellationToken);

        await _preloadProcesser.StartProcessingPreloadResourcesForApps(fetchedReferences, cancellationToken);
    }

    private static IEnumerable<(App, ApplicationPackageId)> FetchApps(ClientState clientState, IEnumerable<AppVersionPackageReference> references)
    {
        foreach (var reference in references)
        {
            // Requested apps missing from the client state are skipped without error; the app
            // itself is the second element of the stored pair.
            if (clientState.Apps.TryGetValue(reference.AppId, out var app))
                yield return (app.Item2, reference.PackageId);
        }
    }

    public Task ProcessPreloadResource(PreloadReference preloadReference)
    {
        // Uses GetState rather than TryGetState; an app that is not found yields an already
        // completed task.
        if (!_clientStateContainer.GetState().FindApp(preloadReference.AppId).TryGetValue(out var appPackageWithApp))
            return Task.CompletedTask;

        var (appPackage, app) = appPackageWithApp;

        var cancellationToken = _cancellationStateQuerist.GetToken();
        return _preloadProcesser.StartProcessingPreloadResource(app, appPackage.Id, preloadReference, cancellationToken);
    }

    /// <summary>
    /// The checks run in order: processing, failure, unstored references, then expiry. The first
    /// one that fails returns false.
    /// </summary>
    public async ValueTask<bool> AreAllPreloadResourcesReadyForApp(AppVersionReference appVersionReference)
    {
        if (await IsProcessingPreloadResourcesForApp(appVersionReference))
            return false;

        if (await HasAnyPreloadResourceFailedForApp(appVersionReference))
            return false;

        // A missing stored state collection makes the app not ready, with no fallback collection.
        if (!(await _preloadStateStorageReader.ReadStateCollection()).TryGetValue(out var stateCollection) ||
            await HasAnyPreloadResourcesToProcessForApp(stateCollection, appVersionReference))
            return false;

        if (await IsAnyPreloadResourceExpiredForApp(appVersionReference))
            return false;

        return true;
    }

    private void OnProcessedChanged(object? sender, PreloadProcessChangedEventArgs e)
    {
        OnPreloadReferenceChanged?.Invoke(this, (e.PreloadReference, e.IsProcessing));
        // Only a change with IsProcessing false raises the completion event.
        if (e.IsProcessing == false)
            OnPreloadAppProcessCompleted?.Invoke(sender, e.App);
    }

    /// <summary>
    /// The only cleanup is removing the handler; when disposing is false nothing happens.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            _processStatusManager.OnPreloadProcessChanged -= OnProcessedChanged;
        }
    }

    /// <summary>
    /// A repeated call does no harm, because removing a handler that is no longer attached has no
    /// effect.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
    }
}
