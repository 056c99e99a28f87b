/*
 * Caches, per app version, the preload resource configurations of every app that the current
 * client state lists for preloading, and answers lookups from that cache. Each public query first
 * awaits EnsureLoaded, which runs Reload once under a semaphore; Reload can also be called
 * directly to rebuild the cache. Reload reuses cached entries whose content key still matches and
 * that were fetched successfully, fetches the rest through the app supplier concurrently, and
 * publishes a fully built new dictionary with a volatile write. Readers take a volatile snapshot,
 * so they see either the old or the new dictionary as a whole.
 */
using Client.Core.Execution;
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using System.Collections.Immutable;
using System.Collections.ObjectModel;

namespace Client.Core
{
    /// <summary>
    /// Loads all preload configurations relevant for the application.
    /// </summary>
    public class PreloadConfigurationService : IPreloadConfigurationService
    {
        private readonly IAppSupplier _appSupplier;
        private readonly Func<IMaybe<IClientStateReader>> _getClientStateReader;

        /// <summary>
        /// Count of one, so only one caller at a time can run the first load inside EnsureLoaded;
        /// direct calls to Reload do not take it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1, 1);
        /// <summary>
        /// Replaced wholesale by Reload and not mutated afterwards; it starts empty, so a snapshot
        /// taken before any load holds no apps.
        /// </summary>
        private IReadOnlyDictionary<AppVersionReference, CachedPreloadConfigurations> _cachedPreloadConfigurations = new Dictionary<AppVersionReference, CachedPreloadConfigurations>();

        /// <summary>
        /// Set only at the end of a Reload that found a client state; while no state exists it
        /// stays false, so each query tries to load again.
        /// </summary>
        private bool _loaded = false;

        public PreloadConfigurationService(IAppSupplier appSupplier, Func<IMaybe<IClientStateReader>> getGetClientStateReader)
        {
            _appSupplier = appSupplier;
            _getClientStateReader = getGetClientStateReader;
        }

        public async ValueTask<IEnumerable<PreloadReference>> GetPreloadReferencesOfApp(AppVersionReference reference)
        {
            var configurations = await GetPreloadResourceConfigurationsByReferenceOfApp(reference);
            return configurations.Keys;
        }

        public async ValueTask<IReadOnlyDictionary<PreloadReference, string>> GetPreloadReferencesWithConfigurationNameOfApp(AppVersionReference reference)
        {
            var configurations = await GetPreloadResourceConfigurationsByReferenceOfApp(reference);
            // Pairs each preload reference with the Name of its configuration.
            return configurations.ToDictionary(configuration => configuration.Key, configuration => configuration.Value.Name);
        }

        private async ValueTask EnsureLoaded()
        {
            // Lock-free fast path; the check is repeated after acquiring the semaphore because
            // another caller may have finished loading while this one waited.
            if (_loaded)
                return;

            await _semaphore.WaitAsync();
            try
            {
                if (_loaded)
                    return;

                await Reload();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async ValueTask Reload()
        {
            // Throws if there is no reader at all, but merely returns when the reader has no state
            // yet, leaving both the cache and _loaded unchanged.
            if (!GetCurrentClientStateContainerOrFail().TryGetState().TryGetValue(out var currentClientState))
                return;

            // One snapshot is used for every reuse decision in this pass, even if another Reload
            // publishes meanwhile.
            var existingCachedPreloadConfigurations = GetCachedPreloadConfigurationsSnapshot();
            var configurations = await Task.WhenAll(
                currentClientState.FindPreloadApps()
                    .Select(async reference =>
                    {
                        var configurations = await GetCachedOrFetchConfigurations(reference, existingCachedPreloadConfigurations);
                        return (reference.Item1, configurations);
                    }));

            // Keyed by AppId and VersionId only, so two listed entries for the same app version
            // would make ToDictionary throw.
            var updatedCachedPreloadConfigurations = configurations
                .ToDictionary(
                    x => new AppVersionReference(x.Item1.AppId, x.Item1.VersionId),
                    x => x.configurations);
            // Apps the state no longer lists drop out here, since the new dictionary holds only
            // the apps just listed.
            Volatile.Write(ref _cachedPreloadConfigurations, updatedCachedPreloadConfigurations);
            _loaded = true;
        }

        public async IAsyncEnumerable<AppVersionReference> GetAppsByPreloadReference(PreloadReference preloadReference)
        {
            await EnsureLoaded();
            // Filters one snapshot lazily, so a Reload during enumeration does not change what
            // this loop yields.
            foreach (var configurations in GetCachedPreloadConfigurationsSnapshot().Where(x => x.Value.Configurations.ContainsKey(preloadReference)))
            {
                yield return configurations.Key;
            }
        }

        public async ValueTask<IReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration>> GetPreloadResourceConfigurationsByReferenceOfApp(AppVersionReference reference)
        {
            await EnsureLoaded();

            IReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration> configurations;
            // An app version not in the cache yields an empty dictionary rather than an error.
            if (GetCachedPreloadConfigurationsSnapshot().TryGetValue(reference, out var cached))
            {
                configurations = cached.Configurations;
            }
            else
            {
                // @skipcq: CS-R1140 - Explicitly specify to add the specific generic types
                IReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration> emptyConfigurations = ReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration>.Empty;
                configurations = emptyConfigurations;
            }

            return configurations;
        }

        public async ValueTask<IEnumerable<(PreloadReference, PreloadResourceConfiguration)>> GetPreloadConfigurationsByReference()
        {
            await EnsureLoaded();

            // Flattens the configurations of all cached apps from a single snapshot.
            return GetCachedPreloadConfigurationsSnapshot()
                .SelectMany(x => x.Value.Configurations)
                .Select(x => (x.Key, x.Value));
        }

        /// <summary>
        /// Remembers the content key the configurations were fetched for, so a changed key forces a
        /// refetch.
        /// </summary>
        private sealed record CachedPreloadConfigurations(AppContentKey ContentKey, IReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration> Configurations);

        /// <summary>
        /// Sentinel compared by reference: an app that really has no configurations gets its own
        /// empty dictionary and stays cached, while this instance marks a failed fetch.
        /// </summary>
        private static readonly IReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration> UnavailableConfigurations = new Dictionary<PreloadReference, PreloadResourceConfiguration>();

        private async Task<CachedPreloadConfigurations> GetCachedOrFetchConfigurations((App, ApplicationPackageId) reference, IReadOnlyDictionary<AppVersionReference, CachedPreloadConfigurations> existingCachedPreloadConfigurations)
        {
            var appReference = new AppVersionReference(reference.Item1.AppId, reference.Item1.VersionId);
            // Reuse needs all three checks; for example an entry cached under content key K1 is
            // refetched once the state reports K2 for the same app version.
            if (existingCachedPreloadConfigurations.TryGetValue(appReference, out var existingCached) &&
                !ReferenceEquals(existingCached.Configurations, UnavailableConfigurations) &&
                existingCached.ContentKey == reference.Item1.ContentKey)
            {
                return existingCached;
            }

            var contentKey = reference.Item1.ContentKey;
            var configurations = await FetchConfigurationsOfApp(reference);
            return new CachedPreloadConfigurations(contentKey, configurations);
        }

        public async ValueTask<IMaybe<PreloadResourceConfiguration>> GetPreloadResourceConfiguration(AppVersionReference appReference, PreloadReference preloadReference)
        {
            var configurations = await GetPreloadResourceConfigurationsByReferenceOfApp(appReference);
            return configurations.TryGetValue(preloadReference, out var configuration)
                ? new Some<PreloadResourceConfiguration>(configuration)
                : new None<PreloadResourceConfiguration>();
        }

        private async Task<IReadOnlyDictionary<PreloadReference, PreloadResourceConfiguration>> FetchConfigurationsOfApp((App, ApplicationPackageId) reference)
        {
            // An app that cannot be fetched yields the unavailable set, which a cached entry is never
            // reused with, so the next reload fetches it again.
            if (!(await TryGetApp(reference.Item1.AppId, reference.Item1.ContentKey, reference.Item2)).TryGetValue(out var app))
                return UnavailableConfigurations;

            return app.PreloadResourceConfigurations
                .ToDictionary(c =>
                {
                    // A component missing from ComponentVersions gets an AppVersion built from
                    // Guid.Empty; the configuration itself is the value, and a component id
                    // appearing twice would make ToDictionary throw.
                    var componentVersion = reference.Item1.ComponentVersions.TryGetValue(c.ComponentId, out var v) ? v : new AppVersion(Guid.Empty);
                    return new PreloadReference(reference.Item1.AppId, c.ComponentId, componentVersion);
                });
        }

        private async Task<IMaybe<Workflow>> TryGetApp(AppId id, AppContentKey contentKey, ApplicationPackageId packageId)
        {
            try
            {
                // Any exception becomes None, so one failing app does not fault the Task.WhenAll
                // in Reload.
                return await _appSupplier.GetApp(id, contentKey, packageId);
            }
            catch
            {
                return new None<Workflow>();
            }
        }

        private IClientStateReader GetCurrentClientStateContainerOrFail()
        {
            // Throws ProgrammerSanityException when the factory yields no reader.
            return _getClientStateReader.Invoke().Otherwise(() => throw new ProgrammerSanityException("No container found."));
        }

        private IReadOnlyDictionary<AppVersionReference, CachedPreloadConfigurations> GetCachedPreloadConfigurationsSnapshot()
        {
            // Pairs with the Volatile.Write in Reload so a reader sees the dictionary only after
            // it is fully built.
            return Volatile.Read(ref _cachedPreloadConfigurations);
        }
    }
}
