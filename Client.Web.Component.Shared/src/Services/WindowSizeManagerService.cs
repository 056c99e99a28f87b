/*
 * Tracks the browser window width through a JS module, maps it to a MudBlazor breakpoint and
 * notifies subscribers when the breakpoint changes. Initialize imports the module and gives JS a
 * .NET reference so it can call WindowSize back. It then seeds the state with the current size.
 * Subscribers register a callback and get a Guid token for unsubscribing. DisposeAsync releases
 * the JS instance, the .NET reference and the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class WindowSizeManagerService : IAsyncDisposable
{
    IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    IMaybe<DotNetObjectReference<WindowSizeManagerService>> _currentServiceReference = Actually.No<DotNetObjectReference<WindowSizeManagerService>>();
    private readonly IJSRuntime _js;
    IMaybe<IJSObjectReference> _instance = Actually.No<IJSObjectReference>();


    /// <summary>
    /// Subscriber callbacks keyed by the token returned from Subscribe.
    /// </summary>
    private readonly IDictionary<Guid, Action<Breakpoint>> _breakpoints = new Dictionary<Guid, Action<Breakpoint>>();

    // see https://blazor-docs.mudblazor.com/utilities/javascript/window-size
    private readonly Dictionary<Breakpoint, int> _defaultBreakpointDefinitions = new()
    {
        { Breakpoint.Xxl, 2560},
        { Breakpoint.Xl, 1920},
        { Breakpoint.Lg, 1280},
        { Breakpoint.Md, 960},
        { Breakpoint.Sm, 600},
        { Breakpoint.Xs, 0}
    };

    /// <summary>
    /// Stays None until the first WindowSize call.
    /// </summary>
    public Breakpoint CurrentBreakpoint { get; private set; } = Breakpoint.None;

    public WindowSizeManagerService(IJSRuntime js)
    {
        _js = js;
    }
    /// <summary>
    /// Relies on the enum order: breakpoints below Lg, that is Md, Sm and Xs, count as mobile.
    /// </summary>
    public bool IsMobile => CurrentBreakpoint < Breakpoint.Lg;
    public bool GetIsMobile() => CurrentBreakpoint < Breakpoint.Lg;
    public int LatestBrowserWidth { get; private set; }

    public async ValueTask Initialize()
    {
        // Repeat calls return early once the module is loaded.
        if (_module.IsSome()) return;

        var asyncModule = await _js.ImportModule($"./_content/Client.Web.Component.Shared/WindowSizeManager.js");
        _module = asyncModule;
        var currentServiceReference = DotNetObjectReference.Create(this);
        _currentServiceReference = currentServiceReference.ToSome();

        if (_module.TryGetValue(out var obj))
        {
            var instance = await obj.InvokeAsync<IJSObjectReference>("initialize", currentServiceReference);
            _instance = instance.ToSome();

            // Seeds the width and the breakpoint with the current size instead of waiting for a
            // callback from JS.
            var size = await instance.InvokeAsync<int>("size");
            WindowSize(size);
        }
    }

    [JSInvokable]
    public void WindowSize(int width)
    {
        var breakpoint = GetBreakpointOfSize(width);
        // The width is stored on every call, even when the breakpoint stays the same.
        LatestBrowserWidth = width;

        if (CurrentBreakpoint == breakpoint)
            return;

        CurrentBreakpoint = breakpoint;

        // Iterates a copy, so a callback may subscribe or unsubscribe without breaking the loop.
        foreach (var action in _breakpoints.Values.ToList())
            action(breakpoint);
    }

    /// <summary>
    /// Checks from the largest threshold down, and Xxl is never returned, so widths of 2560 and
    /// more map to Xl. Example: 1000 is below 1280 but at least 960, giving Md.
    /// </summary>
    private Breakpoint GetBreakpointOfSize(int width)
    {
        if (width >= _defaultBreakpointDefinitions[Breakpoint.Xl]) return Breakpoint.Xl;
        if (width >= _defaultBreakpointDefinitions[Breakpoint.Lg]) return Breakpoint.Lg;
        if (width >= _defaultBreakpointDefinitions[Breakpoint.Md]) return Breakpoint.Md;
        if (width >= _defaultBreakpointDefinitions[Breakpoint.Sm]) return Breakpoint.Sm;
        return Breakpoint.Xs;
    }

    public Guid Subscribe(Action<Breakpoint> action)
    {
        var guid = Guid.NewGuid();
        _breakpoints.Add(guid, action);
        return guid;
    }
    /// <summary>
    /// An unknown token is ignored.
    /// </summary>
    public void Unsubscribe(Guid token) => _breakpoints.Remove(token);

    public async ValueTask DisposeAsync()
    {
        // Each handle is cleared after release, so calling DisposeAsync again does nothing.
        if (_instance.TryGetValue(out var ins))
        {
            await ins.DisposeAsync();
            _instance = Actually.No<IJSObjectReference>();
        }
        if (_currentServiceReference.TryGetValue(out var reference))
        {
            reference.Dispose();
            _currentServiceReference = Actually.No<DotNetObjectReference<WindowSizeManagerService>>();
        }
        if (_module.TryGetValue(out var module))
        {
            await module.DisposeAsync();
            _module = Actually.No<IJSObjectReference>();
        }
    }
}
