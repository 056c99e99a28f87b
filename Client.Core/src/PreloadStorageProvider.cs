/*
 * Hands out persistent storage areas for preload data, scoped to the current user, organization
 * and environment given by the environment key provider. Each preload resource gets its own
 * subsector, named by the short guid of its id. The state storage is reused per environment key
 * through a ReuseProxy. Clear forgets that cached storage and deletes everything under the current
 * environment.
 */
using Client.Core.Storage;
using Client.Glossary;

using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class PreloadStorageProvider : IPreloadStorageProvider
{
    private readonly IPersistentStorage _storage;
    private readonly IEnvironmentKeyProvider _environmentKeyProvider;

    /// <summary>
    /// Holds the state storage keyed by environment key; Get receives a key and a factory that
    /// builds the storage for it.
    /// </summary>
    private readonly ReuseProxy<UniqueEnvironmentKey, IPreloadStateStorage> _preloadStateStorage =
        new(shouldDisposeOfOldValue: false);

    public PreloadStorageProvider(IPersistentStorage storage, IEnvironmentKeyProvider environmentKeyProvider)
    {
        _storage = storage;
        _environmentKeyProvider = environmentKeyProvider;
    }

    public IPreloadResourceStorage GetPreloadResourceStorage(PreloadResourceId id) => new PreloadResourceStorage(
        GetStorage().Subsector(
            CreatePreloadResourceSectorKey(id)));

    public IPreloadStateStorage GetPreloadStateStorage() =>
        _preloadStateStorage.Get(_environmentKeyProvider.GetCurrentEnvironmentKey(),
            key => new PreloadStateStorage(GetStorage(key)));

    public async ValueTask DeletePreloadResourceStorage(PreloadResourceId id) => await GetStorage()
        .DeleteSubsector(CreatePreloadResourceSectorKey(id));

    public async ValueTask Clear()
    {
        // The cached state storage is dropped first, so the next GetPreloadStateStorage call
        // builds a new one over the emptied storage.
        _preloadStateStorage.ForceClear();
        await GetStorage()
            .DeleteAll();
    }

    private static string CreatePreloadResourceSectorKey(PreloadResourceId id) =>
        id.Value.ToShortGuid();

    private IPersistentStorage GetStorage(UniqueEnvironmentKey? key = null)
    {
        // The path nests user, then organization, then environment, each as a short guid; the user
        // is converted directly, the others through Value.
        var environmentKey = key ?? _environmentKeyProvider.GetCurrentEnvironmentKey();
        return _storage
            .Subsector(environmentKey.User.ToShortGuid())
            .Subsector(environmentKey.Organization.Value.ToShortGuid())
            .Subsector(environmentKey.Environment.Value.ToShortGuid());
    }
}
