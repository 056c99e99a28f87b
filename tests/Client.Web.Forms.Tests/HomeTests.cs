using Bunit;
using Bunit.Rendering;
using Client.Blazor.Pages;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Pages.Home;
using Client.Web.Component.Shared.Pages.Home.Components;
using ElbeRix.Framework.Util;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using DatePicker = Client.Web.Component.Shared.Components.CustomDatePicker.MudDatePicker;
using Execution = Client.Web.Component.Shared.Pages.Execution.Execution;

namespace Client.Web.Forms.Tests;

/// <summary>
/// One window (the start test's) for the tests of a class, Ann signed in on Northwind's Prod.
/// </summary>
public sealed class SignedInWindow : IAsyncLifetime
{
    /// <summary>
    /// Upper bound for every wait in HomeTests through Until; an assertion still failing after it
    /// fails the test.
    /// </summary>
    public static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);

    private readonly StartTests _start = new();
    public BunitContext Page { get; private set; } = null!;
    public IRenderedComponent<App> App { get; private set; } = null!;
    /// <summary>
    /// Handler for the page's setImage calls; its answers stay pending until a test calls
    /// SetResult, which the logo test does.
    /// </summary>
    public JSRuntimeInvocationHandler<bool> Pictures { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // The start fixture's server and window must be up before Open can render the page.
        await _start.InitializeAsync();
        (Page, App) = await _start.Open();
        // The pictures the page is given show once the logo test lets them.
        Pictures = Page.JSInterop.Setup<bool>("setImage", _ => true);
        // Signing in comes after the setImage stub, so the logo that home downloads after sign-in
        // already meets the stub.
        await SignIn();
    }

    public async Task DisposeAsync()
    {
        // Disposed in reverse order of creation: the page opened through _start goes before _start
        // itself.
        await Page.DisposeAsync();
        await _start.DisposeAsync();
    }

    public ValueTask StopServer() => _start.StopServer();

    public Task StartServer() => _start.StartServer();

    /// <summary>
    /// Ann signs in on the sign-in page the window opens in the browser and opens Northwind's Prod.
    /// </summary>
    private async Task SignIn()
    {
        await StartTests.SignInToNorthwindProd(Page, App);
        // Waiting for the Field service package means sign-in and the environment choice have
        // finished before any test runs.
        App.WaitForAssertion(() => Assert.Contains("Field service", App.FindComponent<Home>().Markup), Patience);
    }
}

/// <summary>
/// Home, an app package, the inbox and my data, used as Ann uses them in the window against the server stand-in.
/// </summary>
public sealed class HomeTests : IClassFixture<SignedInWindow>
{
    private readonly SignedInWindow _window;
    /// <summary>
    /// Taken from the fixture: every test renders into the same App, so state left by one test is
    /// still there for the next.
    /// </summary>
    private readonly IRenderedComponent<App> _app;

    /// <summary>
    /// Each test starts at home.
    /// </summary>
    public HomeTests(SignedInWindow window)
    {
        _window = window;
        _app = window.App;
        // Blocks on the navigation because a constructor cannot await; going to "/" resets
        // whatever page the previous test left open.
        _app.InvokeAsync(() => window.Page.Services.GetRequiredService<NavigationManager>().NavigateTo("/")).Wait();
        Until(() => Assert.Contains("Field service", _app.FindComponent<Home>().Markup));
    }

    /// <summary>
    /// The assertion is retried on each render until it passes or the fixture's patience runs out.
    /// </summary>
    private void Until(Action assertion) => _app.WaitForAssertion(assertion, SignedInWindow.Patience);

    /// <summary>
    /// Clicks the first element of the selector (with the text) once the page shows it; a render in between finds it anew.
    /// </summary>
    private async Task Click(string selector, string? text = null)
    {
        // A local function rather than a stored list, so each call queries the current markup
        // instead of elements from an earlier render.
        IEnumerable<AngleSharp.Dom.IElement> Matching() => _app.FindAll(selector).Where(found => text is null || found.TextContent.Trim() == text);
        Until(() => Assert.NotEmpty(Matching()));
        // A render between finding and clicking can retire the element's handler id and raise
        // UnknownEventHandlerIdException; the click is then retried after 100 ms, for 21 tries in
        // all, after which the exception passes the filter and fails the test.
        for (var tries = 0; ; tries++)
        {
            try
            {
                await _app.InvokeAsync(() => Matching().First().Click());
                return;
            }
            catch (UnknownEventHandlerIdException) when (tries < 20)
            {
                await Task.Delay(100);
            }
        }
    }

    private async Task OpenPackage()
    {
        // The container's first div is the package card; the content view listing Cold chain check
        // confirms it opened.
        await Click(".applicationPackageContainer > div");
        Until(() => Assert.Contains("Cold chain check", _app.FindComponent<ApplicationPackageContentView>().Markup));
    }

    private async Task<string[]> Menu(int card)
    {
        // The button's id is the card's index in the list, so Menu(3) opens the menu of Visits,
        // the fourth card in the package order asserted below.
        await Click($"button[aria-label=contextual][id='{card}']");
        string[] items = [];
        // The assignment inside the assertion keeps the last non-empty read, so the caller gets
        // the trimmed item texts of the menu that actually opened.
        Until(() => Assert.NotEmpty(items = [.. _app.FindAll(".mud-popover-open .mud-menu-item").Select(item => item.TextContent.Trim())]));
        return items;
    }

    [Fact]
    public async Task HomeShowsThePackagesTheLogoAndFindsAppsBySearchAndReloads()
    {
        // The logo that home downloaded after the sign-in, the window's first picture, is loaded once while its loading
        // lasts: loads at once would race to the picture, and the one that loses shows the failure icon for good.
        JSRuntimeInvocation[] loads = [];
        Until(() => Assert.NotEmpty(loads = [.. _window.Page.JSInterop.Invocations["setImage"]]));
        // Only one setImage call may carry the same first argument as the first call.
        Assert.Single(loads, load => Equals(load.Arguments[0], loads[0].Arguments[0]));
        // Answering the pending call lets the logo's img render.
        _window.Pictures.SetResult(true);
        Until(() => Assert.NotEmpty(_app.FindComponent<OrganizationLogoView>().FindAll("img")));
        // The package card counts its apps; six matches the apps listed in the package test.
        Assert.Contains("6 applications", _app.FindComponent<ApplicationPackageCard>().Markup, StringComparison.OrdinalIgnoreCase);

        var search = _app.FindComponent<ApplicationSearchField>();
        // The window is narrow here (the page reports no width): the search opens from its button.
        await Click(".appBarBannerStyleSearchButton");
        // Searching "ORDER" in capitals still finds New order, and only it.
        await _app.InvokeAsync(() => search.Find("input").Input("ORDER"));
        Until(() => Assert.Equal(["New order"], _app.FindComponents<SearchResultAppItem>().Select(item => item.Instance.App.Title.Otherwise(string.Empty))));
        await _app.InvokeAsync(() => search.Find("input").Input("nothing like it"));
        // A query with no match shows the empty text in the open popover.
        Until(() => Assert.Contains("No matches found", _app.Find(".mud-popover-open").TextContent));

        await Click(".applicationPackageReloadButton");
        // Reloading must leave exactly one package card, not a second copy beside the first.
        Until(() => Assert.Single(_app.FindComponents<ApplicationPackageCard>()));
    }

    [Fact]
    public async Task APackageShowsItsAppsAndInboxAFavouriteShowsOnHomeAndTheMenuStartsRestartsAndStops()
    {
        await OpenPackage();
        var content = _app.FindComponent<ApplicationPackageContentView>();
        // The package's own order, not alphabetical; the indices passed to Menu follow it.
        Assert.Equal(["Site inspection", "New order", "Cold chain check", "Visits", "Price list", "Dashboard"],
            content.FindComponents<ApplicationItemCard>().Select(card => card.Instance.Title));
        // Visits' inbox card counts two tasks, the same two the inbox test lists.
        Until(() => Assert.Equal(2, content.FindComponent<ApplicationInboxCard>().Instance.Amount));
        Assert.Equal(["Open inbox", "Add to favourites"], await Menu(3));

        // The icon button in the first card makes Site inspection a favourite, so its menu then
        // offers Remove from favourites.
        await Click("[data-test=applicationCard] span > .mud-icon-button");
        Assert.Equal(["Start", "Remove from favourites"], await Menu(0));
        await Click(".mud-popover-open .mud-menu-item", "Start");
        Until(() => Assert.Contains("Site inspection", _app.FindComponent<Execution>().Markup));
        // Pausing goes home, where the paused app shows as the favourite card.
        await Click("#nc-execution-pause");
        Until(() => Assert.Equal("Site inspection", _app.FindComponent<FavoriteApplicationCard>().Instance.Title));
        Assert.True(_app.FindComponent<FavoriteApplicationCard>().Instance.IsPaused);

        await OpenPackage();
        // A paused app's menu offers Continue, Restart and Stop in place of Start.
        Assert.Equal(["Continue", "Restart", "Stop", "Remove from favourites"], await Menu(0));
        await Click(".mud-popover-open .mud-menu-item", "Restart");
        Until(() => Assert.Contains("Site inspection", _app.FindComponent<Execution>().Markup));
        await Click("#nc-execution-pause");
        await OpenPackage();
        await Menu(0);
        await Click(".mud-popover-open .mud-menu-item", "Stop");
        // Stop clears the pause on the first card, Site inspection.
        Until(() => Assert.False(_app.FindComponents<ApplicationItemCard>()[0].Instance.IsPaused));
        // The card's menu opens again after a choice.
        Assert.Equal(["Start", "Remove from favourites"], await Menu(0));

        // So does the favourite's on home, after a choice and after Escape, and its hover style shows only while it is shut.
        await Click(".mud-popover-open .mud-menu-item", "Start");
        // Paused again so the favourite on home has a paused app for Stop to end.
        await Click("#nc-execution-pause");
        Until(() => Assert.True(_app.FindComponent<FavoriteApplicationCard>().Instance.IsPaused));
        await Menu(0);
        await Click(".mud-popover-open .mud-menu-item", "Stop");
        Until(() => Assert.False(_app.FindComponent<FavoriteApplicationCard>().Instance.IsPaused));
        await Menu(0);
        // While its menu is open the card lacks the hover class; Escape on the menu container
        // closes it and brings the class back.
        Assert.DoesNotContain("HoverStyle", _app.FindComponent<FavoriteApplicationCard>().Find("div").ClassName);
        await _app.InvokeAsync(() => _app.Find(".mud-popover-open .applicationContextMenuContainer").KeyUp(Key.Escape));
        Until(() => Assert.Contains("HoverStyle", _app.FindComponent<FavoriteApplicationCard>().Find("div").ClassName));
        Assert.Equal(["Start", "Remove from favourites"], await Menu(0));
        await Click(".mud-popover-open .mud-menu-item", "Remove from favourites");
        // Removing the only favourite leaves home with no favourite card.
        Until(() => Assert.Empty(_app.FindComponents<FavoriteApplicationCard>()));
    }

    [Fact]
    public async Task TheInboxListsItsTasksSortsAndFiltersThemByDateAndStartsOne()
    {
        await OpenPackage();
        // Visits is the app with an inbox; clicking its card opens the inbox dialog.
        await _app.InvokeAsync(() => _app.FindAll("[data-test=applicationCard]").First(card => card.TextContent.Contains("Visits")).Click());
        // Read anew on each call, so each wait sees the dialog's current order.
        string[] Tasks() => [.. _app.FindComponent<InboxDialog>().FindComponents<InboxListItem>().Select(item => item.Instance.Title)];
        Until(() => Assert.Equal(["Visit Harbour Bakery", "Visit Elbe Deli"], Tasks()));

        // Each pair is a sort and the task expected first after it: the two date sorts swap
        // Harbour Bakery and Elbe Deli, while the important and default sorts both keep Harbour
        // Bakery first.
        foreach (var (sort, first) in new[] { ("sortByDateDescendingButtonInbox", "Visit Elbe Deli"), ("sortByDateAscendingButtonInbox", "Visit Harbour Bakery"),
                     ("sortByImportantButtonInbox", "Visit Harbour Bakery"), ("sortByDefaultButtonInbox", "Visit Harbour Bakery") })
        {
            await Click("[data-test=sortByButtonInbox]");
            await Click($"[data-test={sort}]");
            Until(() => Assert.Equal(first, Tasks()[0]));
        }

        await Click("[data-test=calendarButtonInbox]");
        var calendar = _app.FindComponent<DatePicker>();
        // The date is set through the picker's callback rather than by clicking a day; only Elbe
        // Deli matches it.
        await _app.InvokeAsync(() => calendar.Instance.DateChanged.InvokeAsync(new DateTime(2025, 6, 3)));
        Until(() => Assert.Equal(["Visit Elbe Deli"], Tasks()));

        // The first listed task is the only one left after the date filter; its OnClick starts
        // Visits.
        await _app.InvokeAsync(() => _app.FindComponent<InboxDialog>().FindComponent<InboxListItem>().Instance.OnClick!());
        Until(() => Assert.Contains("Visits", _app.FindComponent<Execution>().Markup));
        await Click("#nc-execution-pause");
    }

    [Fact]
    public async Task MyDataDownloadsOnePreloadThenAll()
    {
        await Click("#nc-home-my-data");
        Until(() => Assert.Contains("Products", _app.FindComponent<MyDataDialog>().Markup));
        Assert.Contains("Missing data", _app.FindComponent<MyDataDialog>().Markup);

        await Click(".localDataResourceButtonContainer button");
        Until(() => Assert.Contains("Ready to use", _app.FindComponent<MyDataDialog>().Markup));
        Until(() => Assert.DoesNotContain("Download required", _app.FindComponent<MyDataDialog>().Markup));

        // Download all runs after the single preload, and the dialog must still show Ready to use
        // afterwards.
        await Click(".localDataDownloadAllButton");
        Until(() => Assert.Contains("Ready to use", _app.FindComponent<MyDataDialog>().Markup));
    }

    [Fact]
    public async Task SyncWorkListsTheOrdersStockCheckQueuedWhileTheServerIsDownAndARetrySyncsItOnceItIsBack()
    {
        await OpenPackage();
        await Click("[data-test=applicationCard] p", "New order");
        // RunningAppsTests.Shows also asks infinite lists to load more while it waits, so items
        // further down a list can appear.
        await RunningAppsTests.Shows(_app, "Butter 10 kg");
        await Click("p", "Butter 10 kg");
        await Click("button", "Next");
        await RunningAppsTests.Shows(_app, "of Butter 10 kg in stock.");
        await Click("button", "Next");
        await RunningAppsTests.Shows(_app, "Sign in to Orders");
        // The Orders sign-in is a dialog with two inputs: the e-mail first, the password second.
        await _app.InvokeAsync(() => _app.FindAll(".mud-dialog input")[0].Input("ann@example.org"));
        await _app.InvokeAsync(() => _app.FindAll(".mud-dialog input")[1].Input("flow"));
        await Click("button", "Sign in");
        await RunningAppsTests.Shows(_app, "Submitted by Ann Example.");
        await Click("button", "Next");
        await RunningAppsTests.Shows(_app, "Sign in to Invoices");
        // The Invoices sign-in opens a separate page, so StartTests signs in there around the
        // click that opens it.
        await StartTests.SignInOnTheNextPageOpened(_window.Page, _app, () => _app.FindAll("button").Last(button => button.TextContent.Trim() == "Sign in").ClickAsync(new()));
        await RunningAppsTests.Shows(_app, "sent by Ann Example.");

        // The order ends while the server is down: its stock check waits in the sync work, failed.
        await _window.StopServer();
        // Next comes only after the server stops, so the order's last step cannot reach it and its
        // stock check is queued.
        await Click("button", "Next");
        await RunningAppsTests.Shows(_app, "The application has ended.");
        await Click("button", "Exit");
        await Click("#nc-home-my-data");
        await Click(".mud-tab", "Sync work");
        // A null text matches the first sync work item whatever its text.
        await Click(".syncWorkApplicationListItem", null);
        await RunningAppsTests.Shows(_app, "Stock of Butter 10 kg after order");
        Until(() => Assert.Contains("The server cannot be reached.", _app.FindComponent<MyDataDialog>().Markup));

        // The server is back before Retry sync, so the retry can reach it.
        await _window.StartServer();
        await Click(".myDataSyncWorkButtonContainer button", "Retry sync");
        // The button container disappears once nothing waits to sync, and 1/1 then counts the
        // synced work.
        Until(() => Assert.Empty(_app.FindAll(".myDataSyncWorkButtonContainer")));
        Until(() => Assert.Contains("1/1", _app.FindComponent<MyDataDialog>().Markup));
    }
}
