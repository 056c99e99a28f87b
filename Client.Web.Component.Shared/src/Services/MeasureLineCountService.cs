/*
 * Asks a JavaScript module how many text lines an element renders. Initialize imports the module
 * once. Until it has run, GetLineCount returns 0 without calling JavaScript, so a 0 can mean
 * either no lines or no module.
 */
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Misc;

namespace Client.Web.Component.Shared.Services;

public class MeasureLineCountService
{
    private readonly IJSRuntime _js;

    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

    private bool IsInitialized => _module.IsSome();

    public MeasureLineCountService(IJSRuntime js)
    {
        _js = js;
    }

    public async ValueTask Initialize()
    {
        if (IsInitialized)
        {
            return;
        }

        var componentModel = await _js.ImportModule("./_content/Client.Web.Component.Shared/MeasureLineCount.js");

        _module = componentModel;
    }

    public async ValueTask<int> GetLineCount(string elementId)
    {
        if (_module.TryGetValue(out var module) && IsInitialized)
        {
            return await module.InvokeAsync<int>("getLineCount", elementId);
        }

        return 0;
    }
}
