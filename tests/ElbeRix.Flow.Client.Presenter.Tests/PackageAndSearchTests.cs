/*
 * Tests the package view, its contextual menu and the search view, then the home bar. The first
 * test checks the package's name, its five app cards and one inbox card, and the start and
 * favourite entries of a stopped sequential app. It also checks that a running app's menu adds
 * restart and stop, that stopping ends the job, and that search lists only the app started here
 * before narrowing by name. The second test checks the environment name, the user initials, the my
 * data badge flags, and that the deep link put beforehand has been taken.
 */
using Client.Core.Tests;
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class PackageAndSearchTests
{
    private static readonly AppId Inspection = new(Guid.Parse("50000000-0000-4000-8000-000000000001"));

    public PackageAndSearchTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task APackageShowsItsAppsAndInboxesItsMenuStartsAndStopsAnAppAndTheSearchFindsApps()
    {
        var composition = await Composition.Create();
        var home = await composition.OpenHome();
        // The home reload is run and awaited before the package view is created.
        await composition.CreateHomeView(home).Presenter.OnReload.ExecuteAsync();
        var (view, presenter) = composition.CreatePackageView(home, LocalServer.FieldService);
        ContextualMenuViewModel? menu = null;
        // The handler is attached before Enrol, and each opened menu replaces the variable, so the
        // second open below refreshes it.
        view.ContextualOpened += (_, opened) => menu = opened.ViewModel;
        view.Enrol(view);
        await presenter.OnStarted.ExecuteAsync();

        Assert.Equal("Field service", view.PackageName);
        var cards = view.ApplicationPackageContentCollection!.ApplicationsAndInboxes;
        // Each card holds either an app on the left or an inbox on the right. This counts the app
        // cards and takes the single inbox's title.
        Assert.Equal((5, "Visits"), (cards.Count(card => card.Left().IsSome()), Assert.Single(cards, card => card.Right().IsSome()).Match(_ => "", inbox => inbox.Title)));

        await presenter.OnOpenContextualMenu.ExecuteAsync(Inspection, AppArchitectureType.Sequential);
        // The menu items are only filled after InitializeAsync.
        await menu!.InitializeAsync();
        Assert.Equal([ContextualMenuItemType.Start, ContextualMenuItemType.FavoriteToggle], menu.MenuItems.Select(item => item.Type));
        var started = new TaskCompletionSource<ExecutionId>();
        view.TransitionedToExecution += (_, execution) => started.TrySetResult(execution);
        menu.Click(ContextualMenuItemType.Start);
        var execution = await started.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.True(home.Jobs.HasLocalRunningJob(execution));
        await presenter.OnOpenContextualMenu.ExecuteAsync(Inspection, AppArchitectureType.Sequential);
        await menu.InitializeAsync();
        Assert.Equal([ContextualMenuItemType.Start, ContextualMenuItemType.Restart, ContextualMenuItemType.Stop, ContextualMenuItemType.FavoriteToggle],
            menu.MenuItems.Select(item => item.Type));
        await presenter.OnStopApplication.ExecuteAsync(Inspection);
        Assert.False(home.Jobs.HasLocalRunningJob(execution));

        var (search, searchPresenter) = composition.CreateSearchView(home);
        // Results that are not apps map to a default id, which would make the comparison fail.
        Assert.Equal([Inspection], search.SearchResults!.Select(result => result.TryGetAppSearchResult(out var app) ? app.ApplicationId : default));
        // The upper-case term finds the new-order app, so the search ignores case; an unmatched
        // term leaves an empty list.
        search.Search("ORDER", null);
        Assert.Equal([new AppId(Guid.Parse("50000000-0000-4000-8000-000000000002"))],
            search.SearchResults!.Select(result => result.TryGetAppSearchResult(out var app) ? app.ApplicationId : default));
        search.Search("no such app", null);
        Assert.Empty(search.SearchResults!);
        Assert.Empty(composition.Dialogs.Messages);
    }

    [Fact]
    public async Task TheHomeBarShowsTheEnvironmentTheUserTheDataBadgeAndAsksAboutADeepLink()
    {
        var composition = await Composition.Create();
        var home = await composition.OpenHome();
        var deepLinks = new DeepLinkService(TimeProvider.System);
        // The deep link is put before the home bar is created and started, and Take afterwards
        // finding none shows the bar consumed it.
        deepLinks.Put(new DeepLinkEvent(Inspection, new Dictionary<string, string>()));
        var (view, presenter) = composition.CreateHomeNavView(home, deepLinks);
        view.Enrol(view);
        await presenter.OnInitialize.ExecuteAsync();
        await presenter.OnStarted.ExecuteAsync();

        Assert.StartsWith("Northwind", view.FullEnvironmentName);
        Assert.NotEmpty(view.UserInitials);
        // Both flags are expected together, as a combined flags value.
        Assert.Equal(MyDataStatus.Enabled | MyDataStatus.Pending, view.MyDataStatus);
        Assert.True(deepLinks.Take().IsNone());
    }
}
