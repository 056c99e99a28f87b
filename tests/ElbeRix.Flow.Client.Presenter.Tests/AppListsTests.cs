/*
 * Checks the per-environment app lists kept in a MemorySettingsStore. Toggling a favourite twice
 * removes it, and recent apps come most recent first without duplicates. New service instances
 * over the same store and key read the same lists, while a key for another environment reads none.
 */
using Client.Core;
using Client.Core.Tests;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Home;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed class AppListsTests
{
    private static readonly AppId First = new(Guid.NewGuid()), Second = new(Guid.NewGuid());

    [Fact]
    public void FavouritesToggleAndRecentAppsComeLastFirstKeptPerEnvironment()
    {
        var store = new MemorySettingsStore();
        var prod = new UniqueEnvironmentKey(LocalServer.Northwind, LocalServer.NorthwindProd, Installation.Live, Guid.NewGuid());
        var other = prod with { Environment = new EnvironmentId(Guid.NewGuid()) };
        var favorites = new FavoriteService(store, prod);
        var recent = new RecentApplicationService(store, prod);

        favorites.ToggleFavorite(First);
        favorites.ToggleFavorite(Second);
        favorites.ToggleFavorite(First);
        recent.Add(First);
        recent.Add(Second);
        recent.Add(First);

        Assert.Equal([Second], new FavoriteService(store, prod).GetFavorites());
        // Adding First, Second and First again moves First back to the front, which gives [First,
        // Second].
        Assert.Equal([First, Second], new RecentApplicationService(store, prod).GetRecentApplications());
        Assert.Empty(new FavoriteService(store, other).GetFavorites());
    }
}
