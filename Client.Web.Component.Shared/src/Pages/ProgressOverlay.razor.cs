/*
 * Blocks the page while IsBusy is true and shows a loading ring with an optional message. With
 * DisplayDelay at zero or below, the MudOverlay's visibility and scroll locking follow IsBusy
 * directly. With a positive delay, the overlay stays rendered inside a hidden div with a
 * per-instance id. A lazily imported JavaScript module is initialized with the delay and id, and
 * receives startBusy or endBusy whenever IsBusy flips. SetParametersAsync handles module setup and
 * transition detection. A semaphore makes the import run once, and DisposeAsync releases the
 * module.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Framework.Util;
using static ElbeRix.Framework.Util.Actually;
using static ElbeRix.Framework.Util.MaybeExtensions;
using static Client.Web.Component.Shared.Misc.JsRuntimeExtensions;

namespace Client.Web.Component.Shared.Pages
{
    public class ProgressOverlay : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Becomes true only after the import succeeds and initializeProgressOverlay has run. A
        /// failed import leaves it false, so the next parameter set retries.
        /// </summary>
        private bool _isInitialized;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A transparent full-screen layer at ZIndexValue captures pointer events while busy,
            // even before the delayed overlay appears.
            if (IsBusy)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "style", $"position: fixed; top: 0; left: 0; right: 0; bottom: 0; z-index: {ZIndexValue}; background-color: transparent; pointer-events: auto;");
                builder.CloseElement();
            }

            // Delayed mode renders the overlay as always visible. Showing and hiding the wrapper
            // div is left to the JS module, so LockScroll is off here.
            if (DisplayDelay > 0)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "id", _overlayId);
                builder.AddAttribute(4, "style", "display: none;");
                builder.OpenComponent<MudOverlay>(5);
                // The overlay sits one layer above the click blocker. For example, the default
                // 1301 places the blocker at 1301 and the overlay at 1302.
                builder.AddComponentParameter(6, "ZIndex", ZIndexValue + 1);
                builder.AddComponentParameter(7, "Visible", true);
                builder.AddComponentParameter(8, "DarkBackground", Dimmed);
                builder.AddComponentParameter(9, "Style", OverlayStyle);
                builder.AddComponentParameter(10, "LockScroll", false);
                builder.AddAttribute(11, "ChildContent", OverlayContent);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // Immediate mode uses its own sequence numbers, so switching DisplayDelay between
                // zero and positive values replaces the subtree cleanly.
                builder.OpenComponent<MudOverlay>(13);
                builder.AddComponentParameter(14, "ZIndex", ZIndexValue + 1);
                builder.AddComponentParameter(15, "Visible", IsBusy);
                builder.AddComponentParameter(16, "DarkBackground", Dimmed);
                builder.AddComponentParameter(17, "Style", OverlayStyle);
                builder.AddComponentParameter(18, "LockScroll", true);
                builder.AddAttribute(19, "ChildContent", OverlayContent);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Double-checked initialization. The outer check skips the semaphore once setup is done.
        /// The inner check stops a second concurrent caller from importing again after the first
        /// finishes.
        /// </summary>
        private async Task InitializeModule()
        {
            if (!_isInitialized)
            {
                await _semaphore.WaitAsync();
                try
                {
                    if (_isInitialized) return;

                    _module = await JsRuntime.ImportModule("./_content/Client.Web.Component.Shared/ProgressOverlayHandler.js");
                    if (_module.TryGetValue(out var module))
                    {
                        await module.InvokeVoidAsync("initializeProgressOverlay", DisplayDelay, _overlayId);
                        _isInitialized = true;
                    }
                }
                finally
                {
                    _semaphore.Release();
                }
            }
        }
        
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // IsBusy is read before base applies the new parameters, so the transition can be
            // detected. For example, a first render with IsBusy true compares false to true and
            // calls StartBusy.
            bool previousIsBusy = IsBusy;
            await base.SetParametersAsync(parameters);
            if (DisplayDelay > 0)
            {
                if (!_isInitialized)
                {
                    await InitializeModule();
                }
                // JS is called only on a change. Repeated parameter sets with the same IsBusy
                // value send nothing.
                if (IsBusy != previousIsBusy)
                {
                    if (IsBusy)
                    {
                        await StartBusy();
                    }
                    else
                    {
                        await EndBusy();
                    }
                }
            }
        }
        
        /// <summary>
        /// Does nothing if the module was never imported.
        /// </summary>
        private async Task StartBusy()
        {
            if (_module.TryGetValue(out var module))
            {
                await module.InvokeVoidAsync("startBusy", _overlayId);
            }
        }

        private async Task EndBusy()
        {
            if (_module.TryGetValue(out var module))
            {
                await module.InvokeVoidAsync("endBusy", _overlayId);
            }
        }
    
        /// <summary>
        /// A light text color is used on the dimmed backdrop and a dark one on the light
        /// background, with long words wrapped in both cases.
        /// </summary>
        private string TextStyling => Dimmed ? "color: #f3f3f3; overflow-wrap: break-word" : "color: #333333; overflow-wrap: break-word";
        /// <summary>
        /// When dimmed, this yields "; position: fixed;". Otherwise it yields "background-color:
        /// #f3f3f3ff; position: fixed;".
        /// </summary>
        private string OverlayStyle => (Dimmed ? "" : "background-color: #f3f3f3ff") + "; position: fixed;";
        
        [Parameter] 
        public bool IsBusy { get; set; }
        
        [Parameter]
        public int DisplayDelay { get; set; }
        
        /// <summary>
        /// The default No&lt;string&gt;() shows only the loading ring.
        /// </summary>
        [Parameter]
        public IMaybe<string> LoadingMessage { get; set; } = No<string>();
        
        /// <summary>
        /// Default base layer for the click blocker. The overlay is rendered one above it.
        /// </summary>
        [Parameter]
        public int ZIndexValue { get; set; } = 1301;
        
        [Parameter]
        public bool Dimmed { get; set; } = true;
        
        [Inject]
        private IJSRuntime JsRuntime { get; set; } = null!;
        
        /// <summary>
        /// Holds the imported module once available. StartBusy, EndBusy and DisposeAsync all skip
        /// their JS calls while it is empty.
        /// </summary>
        private IMaybe<IJSObjectReference> _module = new None<IJSObjectReference>();
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// A new GUID per instance gives every overlay its own element id, and that id is passed to
        /// every JS call.
        /// </summary>
        private string _overlayId = $"progressOverlay_{Guid.NewGuid()}";

        /// <summary>
        /// Always emits the ring markup. The message block is added only when LoadingMessage has a
        /// value that is not null, empty or whitespace.
        /// </summary>
        private RenderFragment OverlayContent => (builder) =>
        {
            builder.AddMarkupContent(0, @"<div style=""text-align: center""><div class=""progressLoadingRing""><div></div>
                <div></div>
                <div></div>
                <div></div></div></div>");
            if (LoadingMessage.TryGetValue(out var message) && !string.IsNullOrWhiteSpace(message))
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "style", "text-align: center; margin-top: 8px; max-width: 80vw");
                builder.OpenComponent<MudText>(3);
                builder.AddComponentParameter(4, "Typo", Typo.h6);
                builder.AddComponentParameter(5, "Style", TextStyling);
                builder.AddAttribute(6, "ChildContent", (RenderFragment)((builder2) =>
                {
                    builder2.AddContent(7, message);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
        };
        
        /// <summary>
        /// Only runs when the module was imported. The overlay's JS state is released first, then
        /// the module reference.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (_module.TryGetValue(out var module))
            {
                await module.InvokeVoidAsync("disposeProgressOverlay", _overlayId);
                await module.DisposeAsync();
            }
        }
    }
}
