// Stands in for Syncfusion.Blazor's service registration (AddSyncfusionBlazor) and its text localizer.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Syncfusion.Blazor;

/// <summary>Gives the components' texts; a key it has no text for gives null, and the caller's default is shown.</summary>
public interface ISyncfusionStringLocalizer
{
    string? GetText(string key);
}

internal sealed class DefaultStringLocalizer : ISyncfusionStringLocalizer
{
    public string? GetText(string key) => null;
}

public static class SyncfusionBlazorExtensions
{
    public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
    {
        services.TryAddSingleton<ISyncfusionStringLocalizer, DefaultStringLocalizer>();
        return services;
    }
}
