/*
 * Asks a JavaScript module whether the page runs on a mobile device. Initialize must be awaited
 * first, and repeated calls do nothing once the module is loaded.
 */
using System.Threading.Tasks;
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;
public class CheckDeviceService(IJSRuntime js)
{
    private readonly IJSRuntime _js = js;
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    private bool IsInitialized => _module.IsSome();

    public async ValueTask Initialize()
    {
        if (IsInitialized)
            return;

        var module = await _js.ImportModule("./_content/Client.Web.Component.Shared/CheckDevice.js");
        _module = module;

    }

    public async ValueTask<bool> IsMobile()
    {
        // Until Initialize has completed, this returns false without calling the script. Otherwise
        // it returns the result of isDevice.
        return _module.TryGetValue(out var module) && IsInitialized && await module.InvokeAsync<bool>("isDevice");
    }

}
