/*
 * Drives the window's Blazor App through bunit against a locally served test server.
 * InitializeAsync starts the server and a WebViewForm, and each test opens a page with
 * StartTests.Open. The tests then steer the page by clicking elements they find again at click
 * time, or by invoking component callbacks directly, and wait up to Patience for each result. The
 * server address and the storage folder sit in process environment variables, and the translation
 * resolver is process-wide, so DisposeAsync resets the language and the tests never run in
 * parallel.
 */
using Bunit;
using Client.Blazor.Pages;
using Client.Glossary;
using Client.Shared.Composition;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Pages.Environment;
using Client.Web.Component.Shared.Pages.Home;
using Client.Web.Component.Shared.Pages.Organization;
using ElbeRix.Flow.Strings;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

// The window's settings (server address, storage folder) are the process's own: one window at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Web.Forms.Tests;

/// <summary>
/// The start, the sign-in and sign-out, the choice of organisation and environment, and the profile's settings, as a
/// user meets them in the window against the server stand-in.
/// </summary>
public sealed class SessionTests : IAsyncLifetime
{
    /// <summary>
    /// The one bound for every wait here. WaitForAssertion retries the assertion on each render
    /// until it holds, or fails once this time has passed.
    /// </summary>
    private static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);

    /// <summary>
    /// xunit builds a new instance for each test, so each test gets a fresh folder for the server's
    /// traces and the window's stored session and settings.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("session-tests").FullName;
    private WebApplication _server = null!;
    /// <summary>
    /// Tests that restart the window replace this field, so DisposeAsync disposes whichever window
    /// is current.
    /// </summary>
    private WebViewForm _window = null!;

    public async Task InitializeAsync()
    {
        // Serve must run before the window is built: it sets the environment variables for the
        // server address and the data folder that the window depends on.
        _server = await StartTests.Serve(_folder);
        _window = new WebViewForm(null, "http://127.0.0.1:0");
        await _window.StartAsync();
    }

    public async Task DisposeAsync()
    {
        // The texts' language is the process's: the next test starts in English.
        IInjectorResolver.GetTranslatedStringsResolver().SetNewTranslation(new Translations("en"));
        await _window.DisposeAsync();
        await _server.DisposeAsync();
    }

    /// <summary>
    /// Each call gives a new bunit context over the current window's services; the caller owns it
    /// and disposes it with await using.
    /// </summary>
    private Task<(BunitContext Page, IRenderedComponent<App> App)> Open() => StartTests.Open(_window);

    private static async Task ClickText(IRenderedComponent<App> app, string text)
    {
        // The match ignores surrounding whitespace and case, so "Sign out" also matches a button
        // reading "SIGN OUT".
        bool Named(AngleSharp.Dom.IElement element) => element.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase);
        app.WaitForAssertion(() => Assert.Contains(app.FindAll("button, a"), Named), Patience);
        // The element is found again inside the click, and the last match in document order is
        // taken when several elements carry the text.
        await StartTests.Click(app, () => app.FindAll("button, a").Last(Named));
    }

    private static async Task ChooseOrganization(IRenderedComponent<App> app, string name)
    {
        // Assert.Single with a predicate fails on zero matches and on duplicates. The click then
        // goes through the card's OnClick inside the renderer's dispatcher, on the card found at
        // that moment.
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<OrganizationSelectionCard>(), card => card.Instance.Title == name), Patience);
        await app.InvokeAsync(() =>
            app.FindComponents<OrganizationSelectionCard>().Single(card => card.Instance.Title == name).Instance.OnClick.InvokeAsync());
    }

    /// <summary>
    /// Chooses the environment of the stand-in's data by its id's last digits (Northwind's Prod is 3, Harbour's Test 12).
    /// </summary>
    private static async Task ChooseEnvironment(IRenderedComponent<App> app, int environment)
    {
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<EnvironmentSelectionView>()), Patience);
        // The number is zero-padded to twelve digits: 12 gives
        // 20000000-0000-4000-8000-000000000012, and 3 gives the id that StartTests holds as
        // NorthwindProd.
        await app.InvokeAsync(() => app.FindComponent<EnvironmentSelectionView>().Instance.OnEnvironmentSelected(
            new EnvironmentId(Guid.Parse($"20000000-0000-4000-8000-{environment:D12}"))));
    }

    private static Task Choose<T>(IRenderedComponent<App> app, int select, T value) => app.InvokeAsync(() =>
        app.FindComponent<SettingsView>().FindComponents<MudSelect<T>>()[select].Instance.ValueChanged.InvokeAsync(value));

    private static Task Toggle(IRenderedComponent<App> app, int @switch) => app.InvokeAsync(() =>
    {
        var toggle = app.FindComponent<SettingsView>().FindComponents<MudSwitch<bool>>()[@switch].Instance;
        // The new value is the negation of the current one, so two calls bring the switch back to
        // where it was.
        return toggle.ValueChanged.InvokeAsync(!toggle.Value);
    });

    private static async Task OpenSettings(IRenderedComponent<App> app, string settings)
    {
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<Home>()), Patience);
        await StartTests.Click(app, () => app.Find(".profileIconButton button"));
        // settings is the menu entry's text in the current language ("Settings" or "Einstellungen"
        // here); the markup wait lets the profile menu open before ClickText looks for it.
        app.WaitForAssertion(() => Assert.Contains(settings, app.Markup), Patience);
        await ClickText(app, settings);
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<SettingsView>()), Patience);
    }

    /// <summary>
    /// What the settings show: the selects' values (language, theme, rows, scanner mode, suffix) and the switches.
    /// </summary>
    private static string Shown(IRenderedComponent<App> app)
    {
        var view = app.FindComponent<SettingsView>();
        // The order is string selects, then int selects, then switches. After the changes below
        // this gives "Deutsch Dark , 25 1 False True False True": language, theme, suffix; rows,
        // scanner mode; then the four switches.
        return string.Join(" ", [.. view.FindComponents<MudSelect<string>>().Select(select => select.Instance.Value),
            .. view.FindComponents<MudSelect<int>>().Select(select => select.Instance.Value.ToString()),
            .. view.FindComponents<MudSwitch<bool>>().Select(toggle => toggle.Instance.Value.ToString())]);
    }

    [Fact]
    public async Task TheFirstStartShowsTheLoginAndASecondStartHandsItsArgumentToTheRunningOne()
    {
        var (page, app) = await Open();
        await using var _ = page;
        // No session is stored on the first start, so the login shows.
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<Login>()), Patience);

        const string link = "nccloud://open?orgid=10000000-0000-4000-8000-000000000001&appid=50000000-0000-4000-8000-000000000003";
        var address = _window.Address;
        // While the window runs, HandToRunning reports true for its address.
        Assert.True(await WebViewForm.HandToRunning(link, address));
        await _window.DisposeAsync();
        // Once that window is disposed, the same hand-off at the same address must report false.
        Assert.False(await WebViewForm.HandToRunning(link, address));
        // A new, unstarted window takes its place, so DisposeAsync does not dispose the first
        // window a second time.
        _window = new WebViewForm(null, "http://127.0.0.1:0");
    }

    [Fact]
    public async Task AWrongPasswordIsRefusedTheRightOneLeadsToTheOrganisationsAndSignOutBackToTheLogin()
    {
        var (page, app) = await Open();
        await using var _ = page;
        await StartTests.SignIn(page, app, "ben@example.org", wrongPassword: "wolf");
        // This account lands on the organisation list rather than directly on the environments.
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<OrganizationSelectionView>()), Patience);

        await ClickText(app, "Sign out");
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<Login>()), Patience);
    }

    [Fact]
    public async Task TheSearchNarrowsTheOrganisationsAndBackFromTheEnvironmentsLeadsToThem()
    {
        var (page, app) = await Open();
        await using var _ = page;
        await StartTests.SignIn(page, app, "ben@example.org");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindComponents<OrganizationSelectionCard>().Count), Patience);

        // The filter ignores case: "HARB" leaves only Harbour Logistics.
        await app.InvokeAsync(() => app.FindComponent<EnvironmentOrganizationSearchField>().Find("input").Input("HARB"));
        app.WaitForAssertion(() => Assert.Equal("Harbour Logistics", Assert.Single(app.FindComponents<OrganizationSelectionCard>()).Instance.Title), Patience);
        // Clearing the search brings both cards back.
        await app.InvokeAsync(() => app.FindComponent<EnvironmentOrganizationSearchField>().Find("input").Input(""));
        app.WaitForAssertion(() => Assert.Equal(2, app.FindComponents<OrganizationSelectionCard>().Count), Patience);

        await ChooseOrganization(app, "Northwind Field Service");
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<EnvironmentSelectionView>()), Patience);
        // "Organizations" on the environment view leads back to the organisation list.
        await ClickText(app, "Organizations");
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<OrganizationSelectionView>()), Patience);
        await ChooseOrganization(app, "Harbour Logistics");
        await ChooseEnvironment(app, 12);
        app.WaitForAssertion(() => Assert.Contains("Harbour Logistics Test", app.FindComponent<Home>().Markup), Patience);
    }

    [Fact]
    public async Task AnAppPausedInProdIsOfferedAsPausedOnlyInProd()
    {
        var (page, app) = await Open();
        await using var _ = page;
        await StartTests.SignInToNorthwindProd(page, app);
        // Opens the first package container and then the contextual menu of the item whose id is
        // 2. The texts are captured inside the wait, so they come from the first render that shows
        // any menu items.
        async Task<string[]> ColdChainCheckMenu()
        {
            app.WaitForAssertion(() => app.Find(".applicationPackageContainer > div"), Patience);
            await StartTests.Click(app, () => app.Find(".applicationPackageContainer > div"));
            app.WaitForAssertion(() => app.Find("button[aria-label=contextual][id='2']"), Patience);
            await StartTests.Click(app, () => app.Find("button[aria-label=contextual][id='2']"));
            string[] items = [];
            app.WaitForAssertion(() => Assert.NotEmpty(items = [.. app.FindAll(".mud-popover-open .mud-menu-item").Select(item => item.TextContent.Trim())]), Patience);
            return items;
        }
        async Task SwitchTo(int environment)
        {
            // Home comes first, because OpenSettings waits for it before clicking the profile
            // button.
            await app.InvokeAsync(() => page.Services.GetRequiredService<NavigationManager>().NavigateTo("/"));
            await OpenSettings(app, "Settings");
            await ClickText(app, "Switch environment");
            await ChooseEnvironment(app, environment);
        }

        Assert.Equal("Start", (await ColdChainCheckMenu())[0]);
        // Starting runs the app, and its pause button leaves that execution paused in Prod.
        await StartTests.Click(app, () => app.Find(".mud-popover-open .mud-menu-item"));
        app.WaitForAssertion(() => app.Find("#nc-execution-pause"), Patience);
        await StartTests.Click(app, () => app.Find("#nc-execution-pause"));
        // In the environment whose id ends in 2, the paused execution is not offered, so the menu
        // begins with Start again.
        await SwitchTo(2);
        Assert.Equal("Start", (await ColdChainCheckMenu())[0]);
        await SwitchTo(3);
        // Back in Prod, the paused run is offered as Continue.
        Assert.Equal("Continue", (await ColdChainCheckMenu())[0]);
    }

    [Fact]
    public async Task EverySettingChangesWhatItShowsAndIsKeptAfterARestartInTheChosenLanguage()
    {
        var (page, app) = await Open();
        await using (page)
        {
            await StartTests.SignIn(page, app, "ben@example.org");
            app.WaitForAssertion(() => Assert.Equal(2, app.FindComponents<OrganizationSelectionCard>().Count), Patience);
            await ChooseOrganization(app, "Northwind Field Service");
            await ChooseEnvironment(app, 3);
            await OpenSettings(app, "Settings");
            // EndsWith leaves out the language. The rest reads as theme Default, 10 rows, scanner
            // mode 0, then the four switches.
            app.WaitForAssertion(() => Assert.EndsWith("Default 10 0 True False True False", Shown(app)), Patience);

            // These are the second string select (theme), the first int select (rows) and the
            // second int select (scanner mode); scanner mode 1 brings in a third string select for
            // the suffix.
            await Choose(app, 1, "Dark");
            await Choose(app, 0, 25);
            await Choose(app, 1, 1);
            // Without this wait, Choose(app, 2, ...) could index past the end of the list.
            app.WaitForAssertion(() => Assert.Equal(3, app.FindComponent<SettingsView>().FindComponents<MudSelect<string>>().Count), Patience);
            await Choose(app, 2, ",");
            for (var toggle = 0; toggle < 4; toggle++)
                await Toggle(app, toggle);
            // The language changes last, and its effect shows as Deutsch in the values and German
            // texts in the markup.
            await Choose(app, 0, "de");
            app.WaitForAssertion(() => Assert.Equal("Deutsch Dark , 25 1 False True False True", Shown(app)), Patience);
            Assert.Contains("Einstellungen", app.Markup);

            await ClickText(app, "Tastenkürzel");
            app.WaitForAssertion(() => Assert.Contains("Workflow starten", app.Markup), Patience);
        }

        // A new window over the same folder and environment variables must read back the stored
        // session and settings without signing in again.
        await _window.DisposeAsync();
        _window = new WebViewForm(null, "http://127.0.0.1:0");
        await _window.StartAsync();
        (page, app) = await Open();
        await using (page)
        {
            await OpenSettings(app, "Einstellungen");
            app.WaitForAssertion(() => Assert.Equal("Deutsch Dark , 25 1 False True False True", Shown(app)), Patience);
            app.WaitForAssertion(() => Assert.Contains("Anwendungspakete", app.FindComponent<Home>().Markup), Patience);

            // Navigation still works under the German labels.
            await ClickText(app, "Umgebung wechseln");
            app.WaitForAssertion(() => Assert.Single(app.FindComponents<EnvironmentSelectionView>()), Patience);
            await ClickText(app, "Organisationen");
            app.WaitForAssertion(() => Assert.Single(app.FindComponents<OrganizationSelectionView>()), Patience);
        }
    }
}
