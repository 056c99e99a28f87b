using Bunit;
using Client.Blazor.Pages;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Pages.Execution;
using Client.Web.Component.Shared.Pages.Home.Components;
using Microsoft.AspNetCore.Builder;

// The window's settings (server address, storage folder) are the process's own: one window at a time.

namespace Client.Web.Forms.Tests;

/// <summary>
/// The designer's session, the update check and the telemetry, each as a user meets them in the window against the
/// server stand-in (with its update feed).
/// </summary>
public sealed class DesignerUpdateTelemetryTests : IAsyncLifetime
{
    private const string Northwind = "10000000-0000-4000-8000-000000000001";

    /// <summary>
    /// The designer's link to the stand-in's diagnostic session of the cold chain app.
    /// </summary>
    private const string DiagnosticLink =
        $"nccloud://open?orgid={Northwind}&appid=50000000-0000-4000-8000-000000000003&sessionid=90000000-0000-4000-8000-000000000001";

    private static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);

    private readonly string _folder = Directory.CreateTempSubdirectory("designer-tests").FullName;
    private WebApplication _server = null!;
    private WebViewForm _window = null!;

    public async Task InitializeAsync()
    {
        _server = await StartTests.Serve(_folder, "--feed", "data/feed");
    }

    public async Task DisposeAsync()
    {
        await _window.DisposeAsync();
        await _server.DisposeAsync();
    }

    private string Traces => Path.Combine(_folder, "traces");

    /// <summary>
    /// The window started with the argument, its page open.
    /// </summary>
    private async Task<(BunitContext Page, IRenderedComponent<App> App)> Start(string? argument)
    {
        _window = new WebViewForm(argument, "http://127.0.0.1:0");
        await _window.StartAsync();
        return await StartTests.Open(_window, argument);
    }

    /// <summary>
    /// Waits for what no render tells of (bunit's waits look at each render).
    /// </summary>
    private static async Task Eventually(Func<bool> condition)
    {
        for (var tries = 0; !condition() && tries < 200; tries++)
            await Task.Delay(100);
        Assert.True(condition());
    }

    private static Task Type(IRenderedComponent<ScriptView> editor, string script) =>
        editor.InvokeAsync(() => editor.Instance.OnScriptChanged.InvokeAsync(script));

    private static AngleSharp.Dom.IElement Button(IRenderedComponent<App> app, string text) =>
        app.FindAll("button").Single(button => button.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));

    [Fact]
    public async Task TheDesignersLinkStartsItsSessionsAppAtItsBreakpointWithVariablesTraceAndEvaluator()
    {
        var (page, app) = await Start(DiagnosticLink);
        await using var _ = page;
        await StartTests.SignInToNorthwindProd(page, app);

        // The session's app has start parameters: the script dialog asks for them and refuses a script of the wrong type.
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<ScriptView>()), Patience);
        await Type(app.FindComponent<ScriptView>(), "{temperature: 'warm'}");
        app.WaitForAssertion(() => Assert.True(Button(app, "OK").HasAttribute("disabled")));
        await Type(app.FindComponent<ScriptView>(), "{temperature: 12}");
        app.WaitForAssertion(() => Assert.False(Button(app, "OK").HasAttribute("disabled")));
        await StartTests.Click(app, () => Button(app, "OK"));

        // The app runs with the diagnostic panel, which follows an input the step reloads for; the next step stops at the
        // session's breakpoint.
        app.WaitForAssertion(() => Assert.Contains("Cold chain check / Reading", app.FindComponent<DiagnosticPanel>().Markup), Patience);
        await app.InvokeAsync(() => app.Find(".numericInputControl input").Input("9.5"));
        app.WaitForAssertion(() => Assert.Contains("49.1", app.FindComponent<DiagnosticPanel>().Markup), Patience);
        await StartTests.Click(app, () => Button(app, "Next"));
        app.WaitForAssertion(() => Assert.Contains("Cold chain check / Plausible", app.FindComponent<DiagnosticPanel>().Markup), Patience);
        var panel = app.FindComponent<DiagnosticPanel>();
        Assert.Contains("temperature", panel.Markup);
        Assert.Contains("49.1", panel.Markup);
        await StartTests.Click(app, () => app.FindAll(".mud-tab").Single(tab => tab.TextContent.Contains("Trace Logs")));
        app.WaitForAssertion(() => Assert.Contains("UserEntryPoint", app.FindComponent<DiagnosticPanel>().Markup), Patience);

        await StartTests.Click(app, () => app.Find(".flowscriptEvaluatorToggleButton"));
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<FlowScriptEvaluatorWindow>()), Patience);
        await Type(app.FindComponent<FlowScriptEvaluatorWindow>().FindComponent<ScriptView>(), "temperature * 2 + 1");
        await StartTests.Click(app, () => Button(app, "Evaluate"));
        app.WaitForAssertion(() => Assert.Equal("20.0", app.Find(".flowscriptEvaluatorResultText").TextContent.Trim()), Patience);
    }

    [Fact]
    public async Task TheUpdateCheckFindsTheFeedsNewerPackageAndTheUpdateUnpacksIt()
    {
        var (page, app) = await Start(null);
        await using var _ = page;
        app.WaitForAssertion(() => Assert.Contains("A new version is available.", app.Markup), Patience);
        var started = DateTime.UtcNow;
        await StartTests.Click(app, () => Button(app, "Update"));

        // Here the installer cannot run (Windows only): the update ends after unpacking it and the client goes on.
        List<string> Unpacked() => [.. Directory.EnumerateDirectories(Path.GetTempPath())
            .Where(folder => Directory.GetCreationTimeUtc(folder) >= started.AddSeconds(-1) && File.Exists(Path.Combine(folder, "Setup.exe")))];
        await Eventually(() => Unpacked().Count == 1);
        Directory.Delete(Unpacked()[0], true);
        app.WaitForAssertion(() => Assert.DoesNotContain("A new version is available.", app.Markup), Patience);
    }

    [Fact]
    public async Task TheSpansOfAnAppStartedInTheSessionReachTheServersTraces()
    {
        var (page, app) = await Start(null);
        await using var _ = page;
        await StartTests.SignInToNorthwindProd(page, app);
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<Home>()), Patience);
        app.WaitForAssertion(() => Assert.NotEmpty(app.FindAll("div.applicationPackageCardItem")), Patience);
        await StartTests.Click(app, () => app.Find("div.applicationPackageCardItem"));
        app.WaitForAssertion(() => Assert.Contains(app.FindComponents<ApplicationItemCard>(), card => card.Instance.Title == "Cold chain check"), Patience);
        await StartTests.Click(app, () => app.FindComponents<ApplicationItemCard>().First(card => card.Instance.Title == "Cold chain check")
            .Find("[data-test=applicationCard]"));
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<Client.Blazor.Pages.Execution>()), Patience);

        // The exporter sends a batch every 5 seconds, through the session's trace sender.
        await Eventually(() => Directory.Exists(Traces) && Directory.GetFiles(Traces).Select(File.ReadAllText)
            .Any(body => body.Contains("PrepareExecution") && body.Contains(Northwind) && body.Contains("Cold chain check")));
    }
}
