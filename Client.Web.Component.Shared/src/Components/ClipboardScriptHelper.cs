/*
 * Copies text to the browser clipboard through the ClipboardHelper.js module, which Setup imports
 * and keeps in _clipboardModule.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Components;

public class ClipboardScriptHelper
{
    private readonly IJSRuntime _jSRuntime;
    private const string JsModulePath = "./_content/Client.Web.Component.Shared/ClipboardHelper.js";

    private IMaybe<IJSObjectReference> _clipboardModule = Actually.No<IJSObjectReference>();

    public ClipboardScriptHelper(IJSRuntime jSRuntime)
        => _jSRuntime = jSRuntime;

    public async Task Setup()
    {
        // Repeated Setup calls return early once a module is held.
        if (_clipboardModule.IsSome())
        {
            return;
        }
        
        var module = await _jSRuntime.ImportModule(JsModulePath);

        _clipboardModule = module;
    }

    public async ValueTask CopyToClipboard(string text)
    {
        // Calls made before Setup has stored a module do nothing.
        if (_clipboardModule.TryGetValue(out var module))
        {
            await module.InvokeAsync<string>("copyToClipboard", text);
        }
    }
}
