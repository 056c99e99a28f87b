/*
 * Wraps a browser script module that moves focus to, or scrolls to, an element found by its id.
 * Setup must be awaited first to import the module. Until it has produced a module, every focus
 * and scroll call silently does nothing.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Services;

public class FocusManager
{
    private readonly IJSRuntime _jsRuntime;
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

    public FocusManager(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public async Task Setup()
    {
        // Each call imports the module again and replaces the stored reference.
        _module = await _jsRuntime.ImportModule(@"./_content/Client.Web.Component.Shared/FocusManager.js");
    }

    public async ValueTask FocusElement(string elementId)
    {
        if (_module.TryGetValue(out var jsModule))
        {
            await jsModule.InvokeVoidAsync("focusElement", elementId);
        }
    }

    public async ValueTask FocusElementChildInput(string elementId)
    {
        if (_module.TryGetValue(out var jsModule))
        {
            await jsModule.InvokeVoidAsync("focusChildInput", elementId);
        }
    }

    public async ValueTask ScrollToElement(string elementId)
    {
        if (_module.TryGetValue(out var jsModule))
        {
            await jsModule.InvokeVoidAsync("scrollToFragmentView", elementId);
        }
    }
}
