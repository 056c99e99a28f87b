using AngleSharp.Dom;
using System.Globalization;
using Bunit;
using Client.Blazor.Pages;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Helpers.TimeFormat;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Environment;
using Client.Web.Component.Shared.Pages.Execution;
using Client.Web.Component.Shared.Pages.Execution.Controls;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Client.Web.Forms.Tests;

/// <summary>
/// Apps run in the window as a user runs them: signed in as Ann in Northwind's Prod, each started from its card.
/// </summary>
public sealed class RunningAppsTests(StartTests window) : IClassFixture<StartTests>, IAsyncLifetime
{
    private static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);

    private BunitContext _page = null!;
    private IRenderedComponent<App> _app = null!;

    public async Task InitializeAsync()
    {
        (_page, _app) = await window.Open();
        _app.WaitForAssertion(() => Assert.NotEmpty(_app.FindComponents<Login>().Cast<object>().Concat(_app.FindComponents<Home>())), Patience);
        if (_app.FindComponents<Login>().Count > 0)
            await SignInToProd();
    }

    public Task DisposeAsync() => _page.DisposeAsync().AsTask();

    [Fact]
    public async Task AnEmptyRequiredFieldIsRefusedTheNextStepShowsTheInputTheOrdersMachineStepsSignInToTheirConnectorAndItsPinnedStepOpensBeside()
    {
        // The page's script tells the window's width: four controls a row.
        await _app.InvokeAsync(() => _page.Services.GetRequiredService<WindowSizeManagerService>().WindowSize(1280));
        await Start("Site inspection");
        await Shows("Inspection of Harbour Bakery");
        // The calendar's month picker, the floor's label and rows of images, the defects' prompt and button each fill a row.
        Assert.Equal(["Inspection of Harbour Bakery", $"{DateTime.Today.Year}", "Floor", "Tiles", "Concrete", "Defects", "Choose", "Next"],
            FullRows().Where(text => text.Length > 0));
        await Click(Button("Next"));
        await Shows("Please fill in this field.");
        await _app.InvokeAsync(() => _app.Find(".textInputControl input").Input("Eva"));
        // The time is typed as the field's mask of the page's culture takes it.
        await _app.InvokeAsync(() => _app.Find(".timePicker input").Input(DateTime.Today.AddHours(9.5).ToString(TimePickerFormatHelper.TimeFormat, CultureInfo.CurrentUICulture)));
        await Click(Button("Next"));
        await Shows("Eva: 4 °C on , arrived ");
        await Shows("9:30:00");
        await Shows(", next visit ,  floor, , clean false, , at .");

        // The defects' prompt, the documents' header, a file's category, the file and the add button each fill a row, one under the other.
        _app.FindComponent<FileGalleryButtonControl>().FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Fridge log", "notes.txt"));
        await Shows("notes");
        Assert.Equal(["Defects found", "Documents", "Files", "notes", "Drop files here or"], FullRows().Where(text => !text.StartsWith("Eva") && text != "Next"));

        // Pausing goes home; the order's machine steps answer from the connectors, the last one after its sign-in.
        await Click(() => _app.Find("#nc-execution-pause"));
        await Start("New order");
        await Shows("Butter 10 kg");
        Assert.Empty(_app.FindAll(".pinnedStepButton"));
        await Click(Text("Butter 10 kg"));
        await Click(Button("Next"));
        await Shows("Total 64");
        await Shows("of Butter 10 kg in stock.");

        // The order line, pinned once passed, opens beside the summary from its button; a tap again hides it.
        await Click(() => _app.Find(".pinnedStepButton"));
        await Shows("Order for Harbour Bakery");
        await Click(() => _app.Find(".pinnedStepButton"));
        _app.WaitForAssertion(() => Assert.DoesNotContain("Order for", _app.Markup), Patience);
        await Click(Button("Next"));
        // A wrong password is refused and the sign-in asked for again.
        foreach (var password in new[] { "wolf", "flow" })
        {
            await Shows("Sign in to Orders");
            await _app.InvokeAsync(() => _app.FindAll(".mud-dialog input")[0].Input("ann@example.org"));
            await _app.InvokeAsync(() => _app.FindAll(".mud-dialog input")[1].Input(password));
            await Click(Button("Sign in"));
        }
        await Shows("Submitted by Ann Example.");
        await Click(Button("Next"));
        await Shows("Sign in to Invoices");
        await StartTests.SignInOnTheNextPageOpened(_page, _app, () => Button("Sign in")().ClickAsync(new MouseEventArgs()));
        await Shows("Invoice I-O-1001-0001 sent by Ann Example.");
    }

    [Fact]
    public async Task AnAppAtItsEndOffersNoPauseAndItsCardStartsItAnew()
    {
        await Start("Cold chain check");
        await Shows("Temperature in the fridge");
        await Click(Button("Next"));
        await Shows("The application has ended.");
        // Paused there, it would come back ended: only Exit leaves it, and its card starts it anew.
        Assert.Empty(_app.FindAll("#nc-execution-pause"));
        await Click(Button("Exit"));
        await Start("Cold chain check");
        await Shows("Temperature in the fridge");

        // Left at its end by closing the window, it is started anew after a restart.
        await Click(Button("Next"));
        await Shows("The application has ended.");
        await DisposeAsync();
        await InitializeAsync();
        await Start("Cold chain check");
        await Shows("Temperature in the fridge");
    }

    [Fact]
    public async Task TheDashboardLaysOutItsElementsAndItsToggleFollowsATap()
    {
        await Start("Dashboard");
        var view = _app.WaitForComponent<NavAppExecutionView>(Patience);
        // The page's script tells the size of the layout's container.
        await _app.InvokeAsync(() => view.Instance.OnViewportResize(1000, 700));
        _app.WaitForAssertion(() => Assert.Equal(
            ["top:0px;width:1000px;height:48px", "top:56px;width:1000px;height:64px", "top:128px;width:1000px;height:64px"],
            _app.FindAll("#nc-navapp-layout-container div[style*='background-color:rgb']")
                .Select(element => string.Join(';', element.GetAttribute("style")!.Split(';').Where(part => part.StartsWith("top") || part.StartsWith("width") || part.StartsWith("height"))))),
            Patience);
        await _app.InvokeAsync(() => _app.Find(".navAppToggleInput").Change(true));
        _app.WaitForAssertion(() => Assert.True(_app.Find(".navAppToggleInput").HasAttribute("checked")), Patience);
    }

    [Fact]
    public async Task AContinuedStepShowsWhatItsDataSourceComputedFromTheInputAsItWasLeftAlsoAfterARestart()
    {
        await Start("Cold chain check");
        await Shows("39.2 °F");
        await _app.InvokeAsync(() => _app.Find(".numericInputControl input").Input("12"));
        await Shows("53.6 °F");
        // The paused app comes back from its saved state.
        await Click(() => _app.Find("#nc-execution-pause"));
        await Start("Cold chain check");
        await Shows("53.6 °F");

        // Paused again, it is kept over a restart of the window: its card's menu continues it.
        await Click(() => _app.Find("#nc-execution-pause"));
        _app.WaitForAssertion(() => Assert.Single(_app.FindComponents<Home>()), Patience);
        await DisposeAsync();
        await InitializeAsync();
        await Click(Text("Field service"));
        await Click(() => _app.Find("button[aria-label=contextual][id='2']"));
        await Click(() => _app.FindAll(".mud-popover-open .mud-menu-item").Single(item => item.TextContent.Trim() == "Continue"));
        await Shows("53.6 °F");
        Assert.Equal("12", _app.Find(".numericInputControl input").GetAttribute("value"));
    }

    /// <summary>
    /// The first line of each control that fills its row, top to bottom.
    /// </summary>
    private IEnumerable<string> FullRows() => _app.FindAll(".userStepGridContainerItem.mud-grid-item-xs-12").Select(cell => cell.TextContent.Trim().Split('\n')[0]);

    private async Task SignInToProd()
    {
        await StartTests.SignInOnTheNextPageOpened(_page, _app, () => _app.Find("button").ClickAsync(new()));
        _app.WaitForComponent<EnvironmentSelectionView>(Patience);
        await Click(Text("Prod"));
        _app.WaitForAssertion(() => Assert.Single(_app.FindComponents<Home>()), Patience);
    }

    private async Task Start(string app)
    {
        await Click(Text("Field service"));
        await Click(Text(app));
    }

    /// <summary>
    /// Waits until the page shows the text; meanwhile the lists load their items as the page's script asks them
    /// to when their end comes into view.
    /// </summary>
    private Task Shows(string text) => Shows(_app, text);

    internal static async Task Shows(IRenderedComponent<App> app, string text)
    {
        for (var waited = TimeSpan.Zero; !string.Concat(app.Nodes.Select(node => node.TextContent)).Contains(text); waited += TimeSpan.FromMilliseconds(200))
        {
            Assert.True(waited < Patience, $"The page does not show \"{text}\".");
            await app.InvokeAsync(() => Task.WhenAll(app.FindComponents<IComponent>().Select(component => component.Instance)
                .Where(component => component.GetType().IsGenericType && component.GetType().GetGenericTypeDefinition() == typeof(InfiniteScroll<>))
                .Select(list => (Task)((dynamic)list).LoadMoreItems())));
            await Task.Delay(200);
        }
    }

    private Func<IElement> Button(string text) => () => _app.FindAll("button").Last(button => button.TextContent.Trim() == text);

    private Func<IElement> Text(string text) => () => _app.FindAll("p").Last(paragraph => paragraph.TextContent.Trim() == text);

    /// <summary>
    /// Clicks the element once it is shown (the click bubbles up to the handler, as in the browser).
    /// </summary>
    private async Task Click(Func<IElement> element)
    {
        _app.WaitForAssertion(() => element(), Patience);
        await _app.InvokeAsync(() => element().ClickAsync(new MouseEventArgs()));
    }

}
