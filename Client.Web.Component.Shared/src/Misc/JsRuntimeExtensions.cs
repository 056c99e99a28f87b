/*
 * Loads a JavaScript module through the runtime's dynamic import and wraps the reference in a
 * maybe; any exception from the load becomes an empty result, so callers test with TryGetValue.
 */
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Misc;

public static class JsRuntimeExtensions
{
    public static async ValueTask<IMaybe<IJSObjectReference>> ImportModule(this IJSRuntime jsRef, string path)
    {
        try
        {
            return (await jsRef.InvokeAsync<IJSObjectReference>("import", path)).ToSome();
        }
        catch (Exception e)
        {
            return Actually.No<IJSObjectReference>();
        }
    }
}
