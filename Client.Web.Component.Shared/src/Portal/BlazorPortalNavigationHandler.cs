/*
 * When execution completes, calls the page's JavaScript function postExecutionDone through the
 * injected runtime, and only after that call finishes moves the app to its waiting view via the
 * navigation manager. Because the JS call is awaited first, a failing call skips the navigation.
 */
using System.Threading.Tasks;
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Login;

namespace Client.Web.Component.Shared.Portal;

public class BlazorPortalNavigationHandler : IPortalNavigationHandler
{
    private readonly IJSRuntime _jsRuntime;
    private readonly INavigationManager _navigationManager;

    public BlazorPortalNavigationHandler(IJSRuntime jsRuntime, INavigationManager navigationManager)
    {
        _jsRuntime = jsRuntime;
        _navigationManager = navigationManager;
    }

    public async ValueTask OnExecutionCompletion(RunMode runStateRunMode)
    {
        await _jsRuntime.InvokeVoidAsync("postExecutionDone");
        _navigationManager.NavigateToWaiting();
    }
}
