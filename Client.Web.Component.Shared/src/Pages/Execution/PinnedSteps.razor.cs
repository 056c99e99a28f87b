using Client.ViewModels;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution;

public class PinnedSteps : ComponentBase, IAsyncDisposable
{
    #region Parameters

    /// <summary>
    /// The ExecutionViewModel of the currently running ExecutionViewModel.
    /// </summary>
    [Parameter]
    public required ExecutionViewModel ViewModel { get; set; }

    /// <summary>
    /// This callback gets invoked with true/false when the scrollbar has to be hidden/display again.
    /// </summary>
    [Parameter, EditorRequired]
    public required EventCallback<bool> ScrollbarVisibility { get; set; }

    #endregion

    #region Fields

    /// <summary>
    /// The Token with which the OnSizeChanged Action is registered.
    /// </summary>
    private Guid? _token;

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
    /// The provider for the JS interop to call js methods.
    /// </summary>
    [Inject]
    private IJSRuntime Js { get; set; } = null!;

    /// <summary>
    /// Color helper service to check is pinned color is light or dark.
    /// </summary>
    [Inject]
    private IColorHelper ColorHelper { get; set; } = null!;

    #endregion

    #region Rendering

    /// <summary>
    /// Builds the mobile view and the desktop view of the pinned steps.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "pinnedStepMobileView");
        // Both views are always rendered and one is hidden by attribute, so switching breakpoints
        // keeps component state instead of rebuilding it. This flag must stay the exact negation
        // of the desktop flag.
        builder.AddAttribute(2, "hidden", !SizeManager.IsMobile && !ViewModel.DiagnosticPanelViewModel.IsSome());
        builder.OpenComponent<MudItem>(3);
        builder.AddComponentParameter(4, "Class", "pinnedStepsButtonContainerMobileItem");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderMobileView);
        builder.CloseComponent();
        builder.CloseElement();
        // Sequence numbers jump from 5 to 22 because 6 to 21 are used inside RenderMobileView.
        // Sequence numbers must be unique and stable per position for the diffing to match frames,
        // so these values must not be renumbered casually.
        builder.AddMarkupContent(22, "\r\n");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "pinnedStepDesktopView");
        // This is the negation of the mobile flag above, so exactly one of the two views is
        // visible at a time.
        builder.AddAttribute(25, "hidden", SizeManager.IsMobile || ViewModel.DiagnosticPanelViewModel.IsSome());
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "style", "transition: width 1s;");
        builder.OpenComponent<MudItem>(28);
        builder.AddComponentParameter(29, "Class", "pinnedStepsButtonContainerDesktopItem");
        builder.AddAttribute(30, "ChildContent", (RenderFragment)RenderDesktopView);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the pinned step buttons for the mobile view and the drawer of the open pinned step.
    /// </summary>
    private void RenderMobileView(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "pinnedStepsButtonContainerMobile");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "pinnedStepButtonWrapper");
        foreach (var pinnedStep in ViewModel.PinnedSteps)
        {
            builder.OpenComponent<PinnedStepButton>(10);
            // OpenPinnedStep receives the step's Click action and runs it before updating the
            // scroll lock, rather than the button invoking Click directly.
            builder.AddComponentParameter(11, "OpenPinnedStep", EventCallback.Factory.Create<Action>(this, OpenPinnedStep));
            builder.AddComponentParameter(12, "OpenPinnedStepCommand", new Action(pinnedStep.Click));
            builder.AddComponentParameter(13, "PinnedStepIcon", pinnedStep.Icon);
            builder.AddComponentParameter(14, "PinnedStepId", pinnedStep.Id);
            builder.AddComponentParameter(15, "IconSize", 32);
            builder.AddComponentParameter(16, "Style", PinnedButtonStyle(pinnedStep));
            builder.AddComponentParameter(17, "IsMobile", true);
            builder.CloseComponent();
        }
        builder.CloseElement();
        // The drawer is only rendered while a current step exists and is open. Closing the step
        // removes the drawer from the tree, which disposes it.
        if (ViewModel.CurrentPinnedStep.TryGetValue(out var pinnedStepViewModel) && pinnedStepViewModel.IsOpen)
        {
            builder.OpenComponent<PinnedStepsDrawer>(18);
            builder.AddComponentParameter(19, "Close", new Action(ViewModel.ClosePinnedStep));
            builder.AddComponentParameter(20, "ViewModel", ViewModel);
            builder.AddComponentParameter(21, "ScrollbarVisibility", EventCallback.Factory.Create<bool>(this, ScrollbarVisibility));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the pinned step buttons for the desktop view and the content of the open pinned step.
    /// </summary>
    private void RenderDesktopView(RenderTreeBuilder builder)
    {
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "d-flex");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "h-100 flex-fixed-width-item pinnedStepsButtonContainerDesktop");
        foreach (var pinnedStep in ViewModel.PinnedSteps)
        {
            builder.OpenComponent<PinnedStepButton>(35);
            builder.AddComponentParameter(36, "OpenPinnedStep", EventCallback.Factory.Create<Action>(this, OpenPinnedStep));
            builder.AddComponentParameter(37, "OpenPinnedStepCommand", new Action(pinnedStep.Click));
            builder.AddComponentParameter(38, "PinnedStepIcon", pinnedStep.Icon);
            builder.AddComponentParameter(39, "PinnedStepId", pinnedStep.Id);
            builder.AddComponentParameter(40, "IconSize", 48);
            builder.AddComponentParameter(41, "Style", PinnedButtonStyle(pinnedStep));
            builder.AddComponentParameter(42, "IsMobile", false);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(43, "\r\n                ");
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "flex-fill");
        builder.AddAttribute(46, "style", "position: relative; min-width: 0; flex-grow: 100;");
        // The open step has the same guard as the mobile drawer, so on desktop it is shown inline
        // next to the buttons.
        if (ViewModel.CurrentPinnedStep.TryGetValue(out var pinnedStepViewModel) && pinnedStepViewModel.IsOpen)
        {
            builder.OpenComponent<UserStep>(47);
            builder.AddComponentParameter(48, "ColSpan", 12);
            builder.AddComponentParameter(49, "MobileColSpan", 12);
            builder.AddComponentParameter(50, "ViewModel", pinnedStepViewModel.Contents);
            builder.AddComponentParameter(51, "TogglePinnedStep", new Action(ViewModel.TogglePinnedStep));
            builder.AddComponentParameter(52, "IsHalfScreen", ViewModel.HalfScreen);
            builder.AddComponentParameter(53, "IsPinned", true);
            builder.AddComponentParameter(54, "ScrollbarVisibility", EventCallback.Factory.Create<bool>(this, ScrollbarVisibility));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion

    #region Public functions

    /// <summary>
    /// This method is used to update the UserStep inside the PinnedStepsDrawer
    /// </summary>
    public void UserStepUpdated()
    {
        // Nothing is reloaded when no step is open, so calls made while closed are no-ops.
        if (ViewModel.CurrentPinnedStep.TryGetValue(out var pinnedStepViewModel) && pinnedStepViewModel.IsOpen)
        {
            pinnedStepViewModel.ReloadPinnedContent();
            // The call is not awaited, and it may come from outside the render context.
            _ = InvokeAsync(StateHasChanged);
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// Overrides the OnInitialized method.
    /// Registers the handler for the SizeChange event
    /// </summary>
    protected override void OnInitialized()
    {
        _token = SizeManager.Subscribe(OnSizeChange);

        base.OnInitialized();
    }

    /// <summary>
    /// This Method gets invoked when the window size changes.
    /// This is used to lock or unlock the scrollbar.
    /// </summary>
    /// <param name="breakpoint">The new size.</param>
    private async void OnSizeChange(Breakpoint breakpoint)
    {
        // Only the scroll lock is reapplied here; the view switch between mobile and desktop
        // follows from the re-render below. The method is async void, so an exception thrown after
        // the first await is not observed by the subscriber.
        await LockScrollbar();

        // The size manager may raise the event outside the renderer's synchronization context, so
        // the re-render is marshalled through InvokeAsync.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Invokes the given pinned step action and updates the scrollbar lock afterwards.
    /// </summary>
    private async Task OpenPinnedStep(Action pinnedStepAction)
    {
        // The click action runs first so that CurrentPinnedStep and IsOpen already hold the new
        // state when LockScrollbar reads them. Reversing the order would lock or unlock according
        // to the previous step.
        pinnedStepAction();

        await LockScrollbar();
    }

    /// <summary>
    /// Lock the scrollbar based on the current site state.
    /// </summary>
    private async Task LockScrollbar()
    {
        // This condition must stay in step with the hidden flags in BuildRenderTree. The drawer is
        // visible exactly when the device is mobile or the diagnostics panel is shown, and only
        // then is the body lock allowed.
        if (SizeManager.IsMobile || ViewModel.DiagnosticPanelViewModel.IsSome())
        {
            if (ViewModel.CurrentPinnedStep.TryGetValue(out var pinnedStepViewModel) && pinnedStepViewModel.IsOpen)
            {
                await ScrollLock.SetScrollbarVisibility(false, ScrollLockElement.Body);
            }
            else
            {
                await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
            }
        }
        else
        {
            // On desktop the step opens in the side panel rather than a drawer, so the body is
            // always unlocked here. This also clears a lock left over after resizing from mobile
            // with a step open.
            await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
        }
    }

    /// <summary>
    /// returns css based on current state of pinned step.
    /// </summary>
    private string PinnedButtonStyle(PinnedStepViewModel pinnedStepViewModel)
    {
        // Only the button of the currently open step gets the dark semi-transparent border. All
        // others use a border in their own colour, so every button keeps the same 2px size either
        // way.
        if ((ViewModel.CurrentPinnedStep.TryGetValue(out var currentPinnedStep))
            && currentPinnedStep.IsOpen
            && pinnedStepViewModel.Id.Equals(currentPinnedStep.Id))
        {
            return $"background-color:{pinnedStepViewModel.Color.ToWebColor()}; color: {ColorHelper.GetContrastRgbColor(pinnedStepViewModel.Color.ToWebColor())}; border: solid 2px rgba(0, 0, 0, 0.5);";
        }
        else
        {
            return $"background-color:{pinnedStepViewModel.Color.ToWebColor()}; color: {ColorHelper.GetContrastRgbColor(pinnedStepViewModel.Color.ToWebColor())}; border: solid 2px {pinnedStepViewModel.Color.ToWebColor()};";
        }
    }

    /// <summary>
    /// Transforms a pinned step color to a css style with the web color.
    /// </summary>
    private string PinnedStyle(ElbeRix.Flow.Client.Presenter.Values.ColorCode colorCode)
    {
        return $"background-color:{colorCode.ToWebColor()}; margin-left: 15px; margin-top: 15px; max-width: 60px";
    }

    #endregion

    #region IAsyncDisposable

    /// <summary>
    /// Gets called when disposing this Object async.
    /// Used to unregister the sizechange event handler.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // _token is null only if OnInitialized never ran.
        if(_token is not null)
        {
            SizeManager.Unsubscribe(_token.Value);
        }

        // The body is unlocked on disposal so that a lock set while a step was open does not
        // outlive the component.
        await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
    }

    #endregion
}
