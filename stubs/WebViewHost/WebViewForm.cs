// Stands in for 003's WebViewForm, a Windows Forms window holding a BlazorWebView (WinForms and WebView2 run on Windows
// only): the same services (ConfigureFlowTelemetry with the window's resource, then Startup.ConfigureServices) behind an
// ASP.NET Core host that serves App at #app (HostPage.razor) over Blazor Server to any browser. The browser page opened
// last is the window: the sign-in opens its page from there.
using Client.Blazor.Pages;
using Client.Core.Telemetry;
using Client.Shared.Composition;
using Client.Web.Forms.Designer;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Framework.Util;
using Microsoft.AspNetCore.Components.Server.Circuits;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.JSInterop;
using Telemetry;

namespace Client.Web.Forms;

public class WebViewForm : System.Windows.Forms.Form, IAsyncDisposable
{
    public const string DefaultAddress = "http://127.0.0.1:5000";

    /// <summary>
    /// Where the sign-in calls back (the window's own address for it; 003's is nccloud://openid).
    /// </summary>
    public const string CallbackPath = "/openid";

    /// <summary>
    /// Where a second start hands its argument to the running one.
    /// </summary>
    public const string NextInstancePath = "/next-instance";

    private readonly DiagnosticConnectionHandler _pipeHandler = new();
    private readonly WebApplication _host;
    private IJSRuntime? _page;
    private TaskCompletionSource<string>? _signIn;

    public WebViewForm(string? startArguments, string address = DefaultAddress)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ApplicationName = typeof(WebViewForm).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.WebHost.UseUrls(address);
        builder.WebHost.UseStaticWebAssets();
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        // The window builds its provider with BuildServiceProvider, which checks no scopes.
        builder.Host.UseDefaultServiceProvider(options =>
        {
            options.ValidateScopes = false;
            options.ValidateOnBuild = false;
        });
        builder.Services.AddRazorComponents().AddInteractiveServerComponents();
        SetupServices(builder.Services);
        _host = builder.Build();
        _host.Services.GetService<DiagnosticContainer>()!.ConnectionHandler = new Maybe<IDiagnosticConnectionHandler>(_pipeHandler);

        // Empty when started without an argument.
        if (!string.IsNullOrEmpty(startArguments))
        {
            HandleArguments(startArguments);
        }

        _host.UseAntiforgery();
        _host.UseStaticFiles();
        _host.MapStaticAssets();
        _host.MapGet(CallbackPath, (HttpRequest request) =>
        {
            Interlocked.Exchange(ref _signIn, null)?.TrySetResult(request.GetEncodedUrl());
            return Results.Content("<!DOCTYPE html><p>Signed in. This tab can be closed.</p><script>window.close()</script>", "text/html");
        });
        _host.MapPost(NextInstancePath, async (HttpRequest request) =>
        {
            // A start without an argument leaves the window as it is.
            var argument = await new StreamReader(request.Body).ReadToEndAsync();
            if (argument.Length > 0)
                OnNewArguments(argument);
            return Results.Ok();
        });
        _host.MapRazorComponents<HostPage>()
            .AddInteractiveServerRenderMode()
            .AddAdditionalAssemblies(typeof(Execution).Assembly);
    }

    /// <summary>
    /// The window's services: what 003's window registers, the page it shows its sign-in from, then Startup's.
    /// </summary>
    public void SetupServices(IServiceCollection collection)
    {
        collection.AddSingleton<ITelemetryOrganizationProvider, TelemetryOrganizationProvider>();
        collection.ConfigureFlowTelemetry(FormsTelemetryResource.Describe);
        collection.AddScoped<CircuitHandler>(provider => new Page(this, provider.GetRequiredService<IJSRuntime>(),
            provider.GetRequiredService<WindowsLinkService>()));
        new Startup().ConfigureServices(collection, this);
    }

    public string Address => _host.Urls.First().TrimEnd('/');

    public string CallbackAddress => Address + CallbackPath;

    public Task StartAsync() => _host.StartAsync();

    public Task RunAsync() => _host.RunAsync();

    public ValueTask DisposeAsync() => _host.DisposeAsync();

    private void HandleArguments(string? address)
    {
        if (new RegistryLinkParser(new LinkFactory()).Parse(address).TryGetValue(out var link))
        {
            _host.Services.GetService<WindowsLinkService>()?.SetLink(link.ToSome());
        }
        else
        {
            _pipeHandler.Connect(address);
        }
    }

    /// <summary>
    /// A second start's argument (a browser page cannot be brought to the front from here, as the window is).
    /// </summary>
    public void OnNewArguments(string? arguments)
    {
        HandleArguments(arguments);
    }

    /// <summary>
    /// Opens the sign-in page in a new tab of the window's page and gives the address the sign-in calls back with.
    /// A newer sign-in takes the place of this one, which then never ends (its handler has been told already).
    /// </summary>
    public async Task<string> SignIn(string url)
    {
        var signIn = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        _signIn = signIn;
        var page = _page ?? throw new InvalidOperationException("No page of the window is open.");
        await page.InvokeVoidAsync("openLink", url, "_blank");
        return await signIn.Task;
    }

    /// <summary>
    /// Hands a start's argument to the window running at the address, as a second start does; false when none runs there.
    /// </summary>
    public static async Task<bool> HandToRunning(string? argument, string address = DefaultAddress)
    {
        using var client = new HttpClient();
        try
        {
            using var response = await client.PostAsync(address + NextInstancePath, new StringContent(argument ?? ""));
            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }

    /// <summary>
    /// A browser page of the window as it opens. The window shows one page a start: the start's link reaches the first
    /// page (a second start's the page open then); a page after it (a reload, another tab) starts without it.
    /// </summary>
    private sealed class Page(WebViewForm window, IJSRuntime page, WindowsLinkService links) : CircuitHandler
    {
        public override Task OnCircuitOpenedAsync(Circuit circuit, CancellationToken cancellationToken)
        {
            if (Interlocked.Exchange(ref window._page, page) is not null)
                links.SetLink(new Maybe<ILink>());
            return Task.CompletedTask;
        }
    }
}
