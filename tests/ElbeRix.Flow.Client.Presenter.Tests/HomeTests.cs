/*
 * Opens home on a fresh composition, marks two apps as favourites, and initialises the home
 * presenter in first-time mode. The server lists a single package with six apps. The favourites
 * show as one app card and one inbox card with its task count; these load asynchronously and are
 * awaited with Composition.Eventually.
 */
using Client.Core.Tests;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class HomeTests
{
    private static readonly AppId Inspection = new(Guid.Parse("50000000-0000-4000-8000-000000000001"));
    private static readonly AppId Visits = new(Guid.Parse("50000000-0000-4000-8000-000000000004"));

    public HomeTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task HomeShowsTheServersPackagesTheFavouritesAndTheInboxsTaskCount()
    {
        var composition = await Composition.Create();
        var home = await composition.OpenHome();
        home.Favorites.ToggleFavorite(Inspection);
        home.Favorites.ToggleFavorite(Visits);
        // The favourites are toggled before the view is created, so the first initialisation
        // already sees them.
        var (view, presenter) = composition.CreateHomeView(home);
        await presenter.OnInitialize.ExecuteAsync(InitializationMode.FirstTime);

        var package = Assert.Single(view.ApplicationPackageCollection.ApplicationPackages);
        Assert.Equal(("Field service", 6), (package.Title, package.NumberOfApplications));
        await Composition.Eventually(() => view.FavorizedAppsCollection.ApplicationsAndInboxes.Select(Card).SequenceEqual(["Site inspection", "Visits: 2"]));
        Assert.False(view.IsInboxLoading);
        Assert.Empty(composition.Dialogs.Messages);
    }

    /// <summary>
    /// An app card reads as its title, and an inbox card as its title and item count.
    /// </summary>
    private static string Card(IEither<FavoriteApplication, FavoriteInbox> card) =>
        card.Match(app => app.Title, inbox => $"{inbox.Title}: {inbox.NbrOfInboxItems}");
}
