// Stands in for Microsoft.AspNetCore.Components.WebView.WindowsForms' service registration.
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>Registers the services a BlazorWebView needs (those of the web view package).</summary>
    public static IServiceCollection AddWindowsFormsBlazorWebView(this IServiceCollection services)
    {
        services.AddBlazorWebView();
        return services;
    }
}
