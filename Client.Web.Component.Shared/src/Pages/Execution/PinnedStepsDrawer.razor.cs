using Client.ViewModels;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution;

public class PinnedStepsDrawer : ComponentBase, IAsyncDisposable
{
    #region Parameter

    /// <summary>
    /// The Viewmodel which provides the UserStep for this step.
    /// </summary>
    [Parameter]
    public required ExecutionViewModel ViewModel { get; set; }

    /// <summary>
    /// An Action that needs to be executed to close the drawer.
    /// </summary>
    [Parameter, EditorRequired]
    public required Action Close { get; set; }

    /// <summary>
    /// Gets called when the visibility of the scrollbar should be changed.
    /// </summary>
    [Parameter, EditorRequired]
    public required EventCallback<bool> ScrollbarVisibility { get; set; }

    #endregion

    #region Injected Services

    /// <summary>
    /// The provider for the ScrollLockService required for locking/unlocking the scrollbar.
    /// </summary>
    [Inject]
    private ScrollLockService ScrollLock { get; set; } = null!;

    /// <summary>
    /// The provider for the WindowSizeManagerService required for Responsive Design Components and notifying them if the size has changed.
    /// </summary>
    [Inject]
    private WindowSizeManagerService SizeManager { get; set; } = null!;

    /// <summary>
    /// The provider for the JS interop to call js methods..
    /// </summary>
    [Inject]
    private IJSRuntime Js { get; set; } = null!;

    #endregion

    #region Fields 

    /// <summary>
    /// JS Module reference which is released when this component is disposed.
    /// </summary>
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

    /// <summary>
    /// The Token with which the OnSizeChanged Action is registered.
    /// </summary>
    private Guid? _token;

    #endregion

    #region Rendering

    /// <summary>
    /// Builds the drawer with a close button and the UserStep of the open pinned step.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The guard repeats the parent's condition, so if the step closes before the parent
        // re-renders, the drawer renders nothing.
        if (ViewModel.CurrentPinnedStep.TryGetValue(out var step) && step.IsOpen)
        {
            builder.OpenComponent<MudDrawer>(0);
            // Open is always true because visibility is controlled by whether the parent renders
            // this component, not by the drawer's own state.
            builder.AddComponentParameter(1, "Open", true);
            builder.AddComponentParameter(2, "Overlay", false);
            builder.AddComponentParameter(3, "Elevation", 0);
            builder.AddComponentParameter(4, "Variant", DrawerVariant.Temporary);
            builder.AddComponentParameter(5, "Class", PinnedStepsDrawerClass());
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.OpenComponent<MudIconButton>(7);
                childBuilder.AddComponentParameter(8, "Icon", "<path d=\"M0 0h24v24H0V0z\" fill=\"none\" opacity=\".87\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm4.3 14.3c-.39.39-1.02.39-1.41 0L12 13.41 9.11 16.3c-.39.39-1.02.39-1.41 0-.39-.39-.39-1.02 0-1.41L10.59 12 7.7 9.11c-.39-.39-.39-1.02 0-1.41.39-.39 1.02-.39 1.41 0L12 10.59l2.89-2.89c.39-.39 1.02-.39 1.41 0 .39.39.39 1.02 0 1.41L13.41 12l2.89 2.89c.38.38.38 1.02 0 1.41z\"/>");
                childBuilder.AddComponentParameter(9, "Edge", Edge.Start);
                childBuilder.AddComponentParameter(10, "Style", "margin-left: auto");
                childBuilder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDrawer));
                childBuilder.CloseComponent();
                childBuilder.AddMarkupContent(12, "\r\n        ");
                childBuilder.OpenElement(13, "div");
                childBuilder.AddAttribute(14, "class", "pinnedStepsDrawerUserStep");
                childBuilder.OpenComponent<UserStep>(15);
                childBuilder.AddComponentParameter(16, "ColSpan", 12);
                childBuilder.AddComponentParameter(17, "MobileColSpan", 12);
                childBuilder.AddComponentParameter(18, "ViewModel", step.Contents);
                childBuilder.AddComponentParameter(19, "RenderAsDialog", true);
                childBuilder.AddComponentParameter(20, "DrawerEnabled", true);
                childBuilder.AddComponentParameter(21, "ScrollbarVisibility", EventCallback.Factory.Create<bool>(this, ScrollbarVisibility));
                childBuilder.CloseComponent();
                childBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// Overrides the Method from the base class.
    /// Registers for the SizeChanged EventHandling.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _token = SizeManager.Subscribe(OnSizeChange);

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// This Method gets invoked when the window size changes.
    /// This is used to lock or unlock the scrollbar.
    /// </summary>
    /// <param name="breakpoint">The new size.</param>
    private async void OnSizeChange(Breakpoint breakpoint)
    {
        // This condition mirrors the visibility rule in PinnedSteps: the drawer only locks
        // scrolling while it would actually be shown.
        if (SizeManager.IsMobile || ViewModel.DiagnosticPanelViewModel.IsSome())
        {
            // When the device is mobile and a step exists but is closed, nothing is changed, so an
            // existing lock is neither set nor cleared here.
            if (ViewModel.CurrentPinnedStep.TryGetValue(out var result))
            {
                //only lock the scrollbar when a step is open
                if (result.IsOpen)
                {
                    await ScrollLock.SetScrollbarVisibility(false, ScrollLockElement.Body);
                    await InvokeAsync(StateHasChanged);
                }
            }
            else
            {
                await InvokeAsync(StateHasChanged);
            }
        }
        else
        {
            // On leaving mobile, the body is unlocked because the step moves to the desktop side
            // panel.
            await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Gets called when the close icon gets clicked.
    /// </summary>
    private async Task CloseDrawer()
    {
        // The lock is released before Close runs. Close removes this drawer from the parent's
        // tree, and after that the component is being disposed.
        await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);

        Close();
    }

    /// <summary>
    /// Returns the correct css class for the drawer based on the current visibility of the diagnostic panel.
    /// </summary>
    private string PinnedStepsDrawerClass()
    {
        // The diagnostics class takes precedence because the drawer is also used on desktop while
        // the diagnostics panel is shown.
        if(ViewModel.DiagnosticPanelViewModel.IsSome())
        {
            return "pinnedStepsDrawerDiagnostic";
        }
        else
        {
            return "pinnedStepsDrawerMobile";
        }
    }

    #endregion

    #region IAsyncDisposable

    /// <summary>
    /// Gets called when disposing this Object async.
    /// Used to unregister the sizechange event handler.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Unsubscribing stops size changes from reaching a disposed component.
        if(_token is not null)
        {
            SizeManager.Unsubscribe(_token.Value);
        }

        // The module is only disposed if it was set, and it is reset afterwards so that a second
        // DisposeAsync does not dispose it again.
        if(_module.TryGetValue(out var module))
        {
            await module.DisposeAsync();
            _module = Actually.No<IJSObjectReference>();
        }
    }

    #endregion
}
