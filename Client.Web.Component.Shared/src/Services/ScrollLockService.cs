/*
 * Shows or hides the scrollbar of the page's html or body element through a JavaScript module. The
 * module is imported on the first call. The last state applied to each element name is kept, so a
 * call that asks for the current state makes no JavaScript call.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class ScrollLockService
{
    public const string BodyElementName = "webClientBody";
    public const string HtmlElementName = "webClientHtml";

    private readonly IJSRuntime _js;
    /// <summary>
    /// State assumed for an element name that has not been changed yet.
    /// </summary>
    private bool _isShowing = true;
    private readonly Dictionary<string, bool> _isShowingByElement = new();
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

    public ScrollLockService(IJSRuntime js)
    {
        _js = js;
    }

    private bool IsInitialized => _module.IsSome();

    /// <summary>
    /// Later calls reuse the imported module. The first caller awaits the import before any
    /// visibility change is sent.
    /// </summary>
    private async ValueTask EnsureInit()
    {
        if (IsInitialized)
        {
            return;
        }

        var module = await _js.ImportModule("./_content/Client.Web.Component.Shared/ShowBodyScroll.js");
        _module = module;
    }

    public async ValueTask SetScrollbarVisibility(bool show, string element)
    {
        await EnsureInit();

        // For example, the first request to show "webClientBody" matches the default and does
        // nothing, while a request to hide it calls SetBodyCss with "hide" and records false.
        if (_module.TryGetValue(out var module) && _isShowingByElement.GetValueOrDefault(element, _isShowing) != show)
        {
            await module.InvokeVoidAsync("SetBodyCss", element, show ? "show" : "hide");
            _isShowingByElement[element] = show;
        }
    }

    public async ValueTask SetScrollbarVisibility(bool show, ScrollLockElement element)
    {
        var elementName = GetElementName(element);
        if (elementName != null)
        {
            await SetScrollbarVisibility(show, elementName);
        }
    }

    /// <summary>
    /// Enum values without a mapping give null, and the public overload then ignores the request.
    /// </summary>
    private static string? GetElementName(ScrollLockElement element) => element switch
    {
        ScrollLockElement.Html => HtmlElementName,
        ScrollLockElement.Body => BodyElementName,
        _ => null
    };
}
