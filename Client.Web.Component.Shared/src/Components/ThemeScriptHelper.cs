/*
 * Gives components awaitable calls for reading the page and browser theme and for applying, saving
 * or restoring a theme. Each is one JS interop call, and no state is kept between calls.
 */
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Components;

/// <summary>
/// Thin wrapper over global ElbeRix.* theme functions that must already be on the page.
/// </summary>
public class ThemeScriptHelper
{
    private readonly IJSRuntime _jsRuntime;

    public ThemeScriptHelper(IJSRuntime jsRuntime) => _jsRuntime = jsRuntime;

    public async ValueTask<bool> HasDarkTheme()
        => await _jsRuntime.InvokeAsync<bool>("ElbeRix.HasDarkDataTheme");

    public async ValueTask<bool> IsBrowserSetToDarkMode()
        => await _jsRuntime.InvokeAsync<bool>("ElbeRix.IsBrowserSetToDarkMode");

    /// <summary>
    /// The script receives the Theme member name as a string, not its numeric value.
    /// </summary>
    public async ValueTask ChangeTheme(Theme themeName)
        => await _jsRuntime.InvokeVoidAsync("ElbeRix.ChangeTheme", themeName.ToString());

    public async ValueTask SaveTheme(Theme themeName)
        => await _jsRuntime.InvokeVoidAsync("ElbeRix.SaveTheme", themeName.ToString());

    public async ValueTask ChangeThemeFromStorage()
        => await _jsRuntime.InvokeVoidAsync("ElbeRix.ChangeThemeFromStorage");
}
