// Stands in for the WebView2 web view manager of Microsoft.AspNetCore.Components.WebView.WindowsForms: serves
// the app's files to the WebView2 from a fixed local origin and carries the Blazor messages both ways.
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms;

internal sealed class WebView2WebViewManager : WebViewManager
{
    private const string AppOrigin = "https://0.0.0.0/";
    private readonly WebView2 _webView;

    public WebView2WebViewManager(WebView2 webView, IServiceProvider services, Dispatcher dispatcher,
        IFileProvider fileProvider, Web.JSComponentConfigurationStore jsComponents, string hostPageRelativePath)
        : base(services, dispatcher, new Uri(AppOrigin), fileProvider, jsComponents, hostPageRelativePath)
    {
        _webView = webView;
    }

    /// <summary>Starts the WebView2 and hooks its requests and messages up to this manager.</summary>
    public async Task AttachAsync()
    {
        // The library's manager also handles navigation starts and new-window requests, sending
        // links outside the app origin to the system browser; this stub hooks only resource
        // requests and web messages.
        await _webView.EnsureCoreWebView2Async();
        var core = _webView.CoreWebView2;
        core.AddWebResourceRequestedFilter($"{AppOrigin}*", CoreWebView2WebResourceContext.All);
        core.WebResourceRequested += (_, args) =>
        {
            var allowFallback = args.ResourceContext == CoreWebView2WebResourceContext.Document;
            if (TryGetResponseContent(args.Request.Uri, allowFallback, out var status, out var message, out var content, out var headers))
            {
                var headerText = string.Join("\r\n", headers.Select(header => $"{header.Key}: {header.Value}"));
                args.Response = core.Environment.CreateWebResourceResponse(content, status, message, headerText);
            }
        };
        core.WebMessageReceived += (_, args) => MessageReceived(new Uri(args.Source), args.TryGetWebMessageAsString());
        await core.AddScriptToExecuteOnDocumentCreatedAsync("""
            window.external = {
                sendMessage: message => window.chrome.webview.postMessage(message),
                receiveMessage: callback => window.chrome.webview.addEventListener('message', e => callback(e.data))
            };
            """);
    }

    protected override void NavigateCore(Uri absoluteUri)
    {
        _webView.Source = absoluteUri;
    }

    protected override void SendMessage(string message)
    {
        _webView.CoreWebView2.PostWebMessageAsString(message);
    }
}
