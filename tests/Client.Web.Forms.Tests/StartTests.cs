using System.Net;
using Bunit;
using Client.Blazor.Pages;
using Client.Core.Network.Endpoints;
using Client.Glossary;
using Client.Web.Component.Shared.Pages.Environment;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Framework.Util;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;

namespace Client.Web.Forms.Tests;

public sealed class StartTests : IAsyncLifetime
{
    private static readonly EnvironmentId NorthwindProd = new(Guid.Parse("20000000-0000-4000-8000-000000000003"));

    private WebApplication _server = null!;
    private WebViewForm _window = null!;
    private string _traces = null!;

    public async Task InitializeAsync()
    {
        var folder = Directory.CreateTempSubdirectory("start-tests").FullName;
        _traces = Path.Combine(folder, "traces");
        _server = await Serve(folder);
        _window = new WebViewForm(null, "http://127.0.0.1:0");
        await _window.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _window.DisposeAsync();
        await _server.DisposeAsync();
    }

    /// <summary>
    /// The server stand-in at a free port of this machine (with the arguments), its traces in the folder; the window's
    /// server address points at it.
    /// </summary>
    internal static async Task<WebApplication> Serve(string folder, params string[] arguments)
    {
        var server = Server.ServerApp.Create(["--urls", "http://127.0.0.1:0", "--traces", Path.Combine(folder, "traces"), .. arguments]);
        await server.StartAsync();
        Environment.SetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable, server.Urls.First());
        // The window keeps its storage under the user's local data folder, here a folder of the test's own.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        return server;
    }

    /// <summary>
    /// Stops the server stand-in: nothing answers at its address until it starts again there.
    /// </summary>
    internal ValueTask StopServer() => _server.DisposeAsync();

    internal async Task StartServer()
    {
        _server = Server.ServerApp.Create(["--urls", Environment.GetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable)!, "--traces", _traces]);
        await _server.StartAsync();
    }

    /// <summary>
    /// A page of the window: App over the window's services, bunit's script runtime answering the page's scripts; the
    /// link of the window's argument, when it has one, handed on to the page's services.
    /// </summary>
    internal Task<(BunitContext Page, IRenderedComponent<App> App)> Open() => Open(_window);

    internal static async Task<(BunitContext Page, IRenderedComponent<App> App)> Open(WebViewForm window, string? argument = null)
    {
        var page = new BunitContext();
        page.JSInterop.Mode = JSRuntimeMode.Loose;
        window.SetupServices(page.Services);
        // The page's services are its own here: the argument's link reaches them as the window hands it on.
        if (new RegistryLinkParser(new LinkFactory()).Parse(argument).TryGetValue(out var link))
            page.Services.GetRequiredService<WindowsLinkService>().SetLink(link.ToSome());
        // bunit has no circuit: the page opens as a circuit opens.
        foreach (var handler in page.Services.GetServices<CircuitHandler>())
            await handler.OnCircuitOpenedAsync(null!, CancellationToken.None);
        return (page, page.Render<App>());
    }

    /// <summary>
    /// The user signs in on the sign-in page that the click opens in a new tab (a wrong password refused there first, when
    /// given); the page calls back at the address it was given, whose answer this returns.
    /// </summary>
    internal static async Task<HttpStatusCode> SignInOnTheNextPageOpened(BunitContext page, IRenderedComponent<App> app, Func<Task> click,
        string user = "ann@example.org", string? wrongPassword = null)
    {
        var opened = page.JSInterop.Invocations["openLink"].Count;
        await app.InvokeAsync(click);
        // Opening it renders nothing, so bunit's waits (which look at each render) don't see it.
        for (var tries = 0; page.JSInterop.Invocations["openLink"].Count == opened && tries < 200; tries++)
            await Task.Delay(100);
        var signIn = new Uri(page.JSInterop.Invocations["openLink"][opened].Arguments[0]!.ToString()!);
        var form = QueryHelpers.ParseQuery(signIn.Query).ToDictionary(field => field.Key, field => field.Value.ToString());
        form["username"] = user;
        using var browser = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = false });
        if (wrongPassword is not null)
        {
            form["password"] = wrongPassword;
            using var refused = await browser.PostAsync(signIn.GetLeftPart(UriPartial.Path), new FormUrlEncodedContent(form));
            Assert.Contains("The user name or password is wrong.", await refused.Content.ReadAsStringAsync());
        }
        form["password"] = "flow";
        using var signedIn = await browser.PostAsync(signIn.GetLeftPart(UriPartial.Path), new FormUrlEncodedContent(form));
        using var callback = await browser.GetAsync(signedIn.Headers.Location);
        return callback.StatusCode;
    }

    /// <summary>
    /// Signs in from the login through the sign-in page that opens in the browser; a wrong password first when given.
    /// </summary>
    internal static async Task SignIn(BunitContext page, IRenderedComponent<App> app, string user = "ann@example.org", string? wrongPassword = null)
    {
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<Login>()), TimeSpan.FromSeconds(20));
        await SignInOnTheNextPageOpened(page, app, () => app.FindComponent<Login>().Find("button").ClickAsync(new()), user, wrongPassword);
    }

    /// <summary>
    /// Ann signs in and opens Northwind's Prod environment.
    /// </summary>
    internal static async Task SignInToNorthwindProd(BunitContext page, IRenderedComponent<App> app)
    {
        await SignIn(page, app);
        app.WaitForAssertion(() => Assert.Single(app.FindComponents<EnvironmentSelectionView>()), TimeSpan.FromSeconds(20));
        await app.InvokeAsync(() => app.FindComponent<EnvironmentSelectionView>().Instance.OnEnvironmentSelected(NorthwindProd));
    }

    /// <summary>
    /// Finds and clicks at once, as the page may render anew between the two.
    /// </summary>
    internal static Task Click(IRenderedComponent<App> app, Func<AngleSharp.Dom.IElement> element) =>
        app.InvokeAsync(() => element().ClickAsync(new()));

    [Fact]
    public async Task ANewUserStartsAtTheLoginSignsInThroughTheBrowserAndAStartWithTheStoredSessionOpensHomeWithItsPackagesAlsoWithTheServerDown()
    {
        var (page, app) = await Open(_window);
        await using (page)
        {
            app.WaitForAssertion(() => Assert.Single(app.FindComponents<Login>()), TimeSpan.FromSeconds(20));

            // The sign-in page opens in a new tab; the user signs in there and the sign-in calls back at the window.
            Assert.Equal(HttpStatusCode.OK, await SignInOnTheNextPageOpened(page, app, () => app.Find("button").ClickAsync(new())));
            var signIn = new Uri(page.JSInterop.Invocations["openLink"][0].Arguments[0]!.ToString()!);
            Assert.Equal(_window.CallbackAddress, QueryHelpers.ParseQuery(signIn.Query)["redirect_uri"]);

            app.WaitForAssertion(() => Assert.Single(app.FindComponents<EnvironmentSelectionView>()), TimeSpan.FromSeconds(20));
            await app.InvokeAsync(() => app.FindComponent<EnvironmentSelectionView>().Instance.OnEnvironmentSelected(NorthwindProd));
            app.WaitForAssertion(() => Assert.Contains("Field service", app.FindComponent<Home>().Markup), TimeSpan.FromSeconds(20));
        }

        // The server is down at the restart: home shows the packages kept from the session before.
        await StopServer();
        var (restarted, home) = await Open(_window);
        await using (restarted)
            home.WaitForAssertion(() => Assert.Contains("Field service", home.FindComponent<Home>().Markup), TimeSpan.FromSeconds(20));
    }
}
