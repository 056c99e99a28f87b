using Client.Core;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Settings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// The favourite apps of the environment, kept in the settings store under the environment's key.
/// </summary>
public class FavoriteService(ISettingsStore settingsStore, UniqueEnvironmentKey environmentKey) : IFavoriteService
{
    private readonly AppIdList _favorites = new(settingsStore, $"Favorites-{environmentKey}");

    public IReadOnlyCollection<AppId> GetFavorites() => _favorites.Read();

    public void ToggleFavorite(AppId appId)
    {
        var favorites = _favorites.Read();
        _favorites.Write(favorites.Contains(appId) ? favorites.Where(id => id != appId) : favorites.Append(appId));
    }
}

/// <summary>
/// The apps started in the environment, the last one first, kept like the favourites.
/// </summary>
public class RecentApplicationService(ISettingsStore settingsStore, UniqueEnvironmentKey environmentKey) : IRecentApplicationService
{
    private readonly AppIdList _recent = new(settingsStore, $"RecentApplications-{environmentKey}");

    public IReadOnlyList<AppId> GetRecentApplications() => _recent.Read();

    public void Add(AppId appId) => _recent.Write(_recent.Read().Where(id => id != appId).Prepend(appId));
}

/// <summary>
/// A list of app ids under one key of the settings store.
/// </summary>
internal sealed class AppIdList(ISettingsStore settingsStore, string key)
{
    public IReadOnlyList<AppId> Read() =>
        settingsStore.GetStrings(key).Match(ids => ids.Select(id => new AppId(Guid.Parse(id))).ToList(), () => []);

    public void Write(IEnumerable<AppId> appIds) => settingsStore.PutStrings(key, appIds.Select(id => id.Value.ToString()).ToList());
}
