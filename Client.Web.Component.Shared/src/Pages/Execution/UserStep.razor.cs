/*
 * Renders one step of an execution flow as a twelve-column MudGrid. The step appears either in a
 * plain dialog-style grid or in an inline card with an optional undo button and pin toggle, and a
 * UserStepControls child draws the actual controls. Rendering is gated by one _shouldRender flag:
 * parameter changes, view-model events, mobile breakpoint flips and IsChecked set it, ShouldRender
 * reads it, and OnAfterRenderAsync clears it after each render. The ViewModel setter moves the
 * PropertyChanged and OnFocusControl subscriptions to the new model, and OnInitialized subscribes
 * to the window size manager; Dispose undoes both. The captured UserStepControls reference is used
 * to reset loaded items when the model changes and to forward focus requests.
 */
using System.Diagnostics.CodeAnalysis;
using Client.Glossary;
using Client.ViewModels;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;

namespace Client.Web.Component.Shared.Pages.Execution
{
    using ElbeRix.Framework.Util;

    /// <summary>
    /// Represents the UI component responsible for rendering and managing user step controls.
    /// </summary>
    /// <remarks>The <see cref="UserStep"/> class provides functionality to handle user interactions, such as
    /// toggling between half-screen and full-screen modes, pinning steps, and rendering as a dialog or inline container.
    /// It also supports dynamic resizing based on screen size and customization of its layout and style.</remarks>
    public class UserStep : ComponentBase, IDisposable
    {
        /// <summary>
        /// Invoked when the pin toggle button is clicked; the button is only rendered when this is
        /// non-null.
        /// </summary>
        [Parameter] public Action TogglePinnedStep { get; set; }
        [Inject] private WindowSizeManagerService SizeManager { get; set; }
        [Parameter] public bool IsHalfScreen { get; set; }
        [Parameter] public int MobileColSpan { get; set; }
        [Parameter] public bool RenderAsDialog { get; set; } = false;
        [Parameter] public bool IsPinned { get; set; }
        [Parameter] public bool DrawerEnabled { get; set; }
        [Parameter] public bool HasPinnedSteps { get; set; }
        [Parameter] public bool IsDiagnosticPanelOpen { get; set; }
        [Parameter] public bool CanUndo { get; set; }
        /// <summary>
        /// Passed through to each UserStepControls child this component renders, in both dialog and
        /// inline form.
        /// </summary>
        [Parameter, EditorRequired] public EventCallback<bool> ScrollbarVisibility { get; set; }

        /// <summary>
        /// Span of the main column at the lg breakpoint; with the default 8 and the two side
        /// offsets of 2, the row fills all 12 grid columns.
        /// </summary>
        [Parameter] public int ColSpan { get; set; } = 8;

        /// <summary>
        /// Used both as the HTML id of the inline MudPaper and as the container reference handed to
        /// UserStepControls, so the child receives the id of the inline container.
        /// </summary>
        private string _userStepInlineContainer = "userStepInlineContainer";
        /// <summary>
        /// Together with a non-null ViewModel, required for the inline pin toggle and inline
        /// UserStepControls to render.
        /// </summary>
        private bool _shouldExpandUserStep = true;
        
        [Parameter] public Action UndoUserStepCallback { get; set; }
        
        /// <summary>
        /// Spans of the side offset columns at lg, rendered only when this step is not pinned and
        /// no pinned steps exist.
        /// </summary>
        private int _offsetSizeLeft = 2;
        private int _offsetSizeRight = 2;
        
        /// <summary>
        /// Backing field whose event subscriptions are attached and detached by the ViewModel
        /// setter and Dispose.
        /// </summary>
        private UserStepViewModel _viewModel;
        /// <summary>
        /// Captured from whichever UserStepControls was last rendered; null until the first render
        /// has run.
        /// </summary>
        private UserStepControls _userStepControls;

        [Parameter]
        public UserStepViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Assigning the same instance again returns early, so handlers are never attached
                // twice to one model.
                if (_viewModel == value) return;
                if (_viewModel != null)
                {
                    // Detach from the outgoing model first so its later events no longer re-render
                    // or refocus this component.
                    _viewModel.PropertyChanged -= OnPropertyChanged;
                    _viewModel.OnFocusControl -= OnFocusControlChange;
                }
                _viewModel = value;
                
                // Only an inline, unpinned step scrolls the page's html element back to the top
                // when the step changes.
                if (!IsPinned && !RenderAsDialog)
                    ScrollManager.ScrollToTopAsync("html");
                
                // Lets the existing controls child drop state tied to the previous model before
                // the next render.
                _userStepControls?.ResetLoadedItems();

                if (_viewModel != null)
                {
                    // Only a non-null model marks the component for re-render here.
                    _shouldRender = true;
                    _viewModel.PropertyChanged += OnPropertyChanged;
                    _viewModel.OnFocusControl += OnFocusControlChange;
                }
            }
        }

        /// <summary>
        /// Returns one of two SVG path markups for the pin toggle button, chosen by whether the
        /// step is in half-screen mode.
        /// </summary>
        private string TogglePinnedStepsIcon
        {
            get
            {
                if (!IsHalfScreen)
                {
                    return "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M8.59 16.59L13.17 12 8.59 7.41 10 6l6 6-6 6-1.41-1.41z\"/>";
                }

                return "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15.41 16.59L10.83 12l4.58-4.59L14 6l-6 6 6 6 1.41-1.41z\"/>";
            }
        }

        /// <summary>
        /// Builds the outer grid: an optional left offset item, then the main item holding the
        /// dialog or inline container, with the optional right offset item rendered inside the main
        /// item after the container. Sequence numbers are constants so the renderer's diff can
        /// match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Spacing", 0);
            builder.AddComponentParameter(2, "Class", UserStepContainerStyle());
            builder.AddComponentParameter(3, "Justify", UserStepAlignment(IsPinned, HasPinnedSteps));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(gridContent =>
            {
                // At xs and sm the offsets get span 0 and the main item takes 12, so the side
                // spacing only applies from lg up.
                if (!IsPinned && !HasPinnedSteps)
                {
                    gridContent.OpenComponent<MudItem>(5);
                    gridContent.AddComponentParameter(6, "xs", 0);
                    gridContent.AddComponentParameter(7, "sm", 0);
                    gridContent.AddComponentParameter(8, "lg", _offsetSizeLeft);
                    gridContent.AddAttribute(9, "ChildContent", (RenderFragment)(offsetContent =>
                    {
                        offsetContent.OpenComponent<MudPaper>(10);
                        offsetContent.CloseComponent();
                    }));
                    gridContent.CloseComponent();
                }

                gridContent.OpenComponent<MudItem>(11);
                gridContent.AddComponentParameter(12, "xs", 12);
                gridContent.AddComponentParameter(13, "sm", 12);
                gridContent.AddComponentParameter(14, "lg", ColSpan);
                gridContent.AddComponentParameter(15, "Style", UserStepStyle(IsPinned, HasPinnedSteps));
                gridContent.AddComponentParameter(16, "Class", "userStepGridContainerWrapper");
                gridContent.AddAttribute(17, "ChildContent", (RenderFragment)(itemContent =>
                {
                    // RenderAsDialog chooses the container; both paths render a UserStepControls
                    // child and capture its reference.
                    if (RenderAsDialog)
                    {
                        RenderDialogContainer(itemContent);
                    }
                    else
                    {
                        RenderInlineContainer(itemContent);
                    }

                    if (!IsPinned && !HasPinnedSteps)
                    {
                        itemContent.OpenComponent<MudItem>(81);
                        itemContent.AddComponentParameter(82, "xs", 0);
                        itemContent.AddComponentParameter(83, "sm", 0);
                        itemContent.AddComponentParameter(84, "lg", _offsetSizeRight);
                        itemContent.AddAttribute(85, "ChildContent", (RenderFragment)(offsetContent =>
                        {
                            offsetContent.OpenComponent<MudPaper>(86);
                            offsetContent.CloseComponent();
                        }));
                        itemContent.CloseComponent();
                    }
                }));
                gridContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Dialog form: a bare grid around UserStepControls, without card, undo button or pin
        /// toggle. It reads ViewModel members without a null check, so a model must be set before
        /// it renders.
        /// </summary>
        private void RenderDialogContainer(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(18);
            builder.AddComponentParameter(19, "Class", "userStepGridContainer");
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<UserStepControls>(21);
                gridContent.AddComponentParameter(22, "UserStepInstanceId", ViewModel.StepInstanceId);
                gridContent.AddComponentParameter(23, "Rows", ViewModel.Rows);
                gridContent.AddComponentParameter(24, "ScrollbarVisibility", EventCallback.Factory.Create<bool>(this, ScrollbarVisibility));
                gridContent.AddComponentParameter(25, "ControlLayout", ViewModel.ControlLayout);
                gridContent.AddComponentParameter(26, "IsExpanded", IsChecked);
                gridContent.AddComponentParameter(27, "UserStepContainerReference", _userStepInlineContainer);
                // Re-captured on each render so the field follows the current child instance.
                gridContent.AddComponentReferenceCapture(28, value => _userStepControls = (UserStepControls)value);
                gridContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Inline form nests paper, card, card content and a grid whose content comes from
        /// RenderInlineGridContent; the paper carries the id that UserStepControls receives as its
        /// container reference.
        /// </summary>
        private void RenderInlineContainer(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(29);
            builder.AddComponentParameter(30, "Elevation", 0);
            builder.AddComponentParameter(31, "Style", UserStepContainerStyle(IsPinned));
            builder.AddComponentParameter(32, "Class", "userStepInnerContainer");
            builder.AddComponentParameter(33, "id", _userStepInlineContainer);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(paperContent =>
            {
                paperContent.OpenComponent<MudCard>(35);
                // The card class and the inner div style both switch on IsPinned, giving a pinned
                // step its own card class and no fixed header height.
                paperContent.AddComponentParameter(36, "Class", UserStepInnerContainerCardClass());
                paperContent.AddComponentParameter(37, "Elevation", 0);
                paperContent.AddAttribute(38, "ChildContent", (RenderFragment)(cardContent =>
                {
                    cardContent.OpenComponent<MudCardContent>(39);
                    cardContent.AddAttribute(40, "ChildContent", (RenderFragment)(cardBody =>
                    {
                        cardBody.OpenComponent<MudGrid>(41);
                        cardBody.AddComponentParameter(42, "Class", "userStepGridContainer");
                        cardBody.AddAttribute(43, "ChildContent", (RenderFragment)RenderInlineGridContent);
                        cardBody.CloseComponent();
                    }));
                    cardContent.CloseComponent();
                }));
                paperContent.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits a header div, holding the undo button when CanUndo is true, followed by the pin
        /// toggle and the controls, which are both skipped when ViewModel is null.
        /// </summary>
        private void RenderInlineGridContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(44, "div");
            // For an unpinned step this header is 32px high even when no undo button is shown.
            builder.AddAttribute(45, "style", UserStepInnerContainerStyle());
            if (CanUndo)
            {
                builder.OpenElement(46, "div");
                builder.AddAttribute(47, "style", "display: flex; align-items: center; padding-left: 4px;");
                builder.OpenComponent<MudButton>(48);
                builder.AddComponentParameter(49, "id", "nc-execution-undo");
                builder.AddComponentParameter(50, "Variant", Variant.Text);
                builder.AddComponentParameter(51, "Color", Color.Primary);
                // The click goes through UndoUserStep, which does nothing if UndoUserStepCallback
                // is null.
                builder.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UndoUserStep));
                builder.AddAttribute(53, "ChildContent", (RenderFragment)(buttonContent =>
                {
                    buttonContent.OpenElement(54, "div");
                    buttonContent.AddAttribute(55, "style", "display: flex; width: 24px; height: 24px; align-items: center; justify-content: center;");
                    buttonContent.OpenComponent<IconComponent>(56);
                    buttonContent.AddComponentParameter(57, "Icon", "undo");
                    buttonContent.AddComponentParameter(58, "Size", 24);
                    buttonContent.CloseComponent();
                    buttonContent.CloseElement();
                    buttonContent.OpenComponent<MudText>(60);
                    buttonContent.AddComponentParameter(61, "Typo", Typo.body2);
                    buttonContent.AddComponentParameter(62, "Style", "font-weight: 500; white-space: normal; padding-left: 4px");
                    buttonContent.AddAttribute(63, "ChildContent", (RenderFragment)(textContent =>
                    {
                        // The null-conditional leaves the label empty instead of throwing when no
                        // view model is set.
                        textContent.AddContent(64, _viewModel?.UserStepStrings.Previous);
                    }));
                    buttonContent.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            if (ViewModel != null && _shouldExpandUserStep)
            {
                if (TogglePinnedStep != null)
                {
                    builder.OpenComponent<MudIconButton>(65);
                    builder.AddComponentParameter(66, "Icon", TogglePinnedStepsIcon);
                    builder.AddComponentParameter(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePinnedStep));
                    builder.AddComponentParameter(68, "Variant", Variant.Outlined);
                    builder.AddComponentParameter(69, "Color", Color.Primary);
                    builder.AddComponentParameter(70, "Size", Size.Large);
                    builder.AddComponentParameter(71, "Class", "ma-2");
                    builder.AddComponentParameter(72, "Style", "margin-left: auto !important;");
                    builder.CloseComponent();
                }

                builder.OpenComponent<UserStepControls>(73);
                builder.AddComponentParameter(74, "UserStepInstanceId", ViewModel.StepInstanceId);
                builder.AddComponentParameter(75, "Rows", ViewModel.Rows);
                builder.AddComponentParameter(76, "ScrollbarVisibility", EventCallback.Factory.Create<bool>(this, ScrollbarVisibility));
                builder.AddComponentParameter(77, "ControlLayout", ViewModel.ControlLayout);
                builder.AddComponentParameter(78, "IsExpanded", IsChecked);
                builder.AddComponentParameter(79, "UserStepContainerReference", _userStepInlineContainer);
                builder.AddComponentReferenceCapture(80, value => _userStepControls = (UserStepControls)value);
                builder.CloseComponent();
            }
        }
        
        /// <summary>
        /// Compares the incoming values of ColSpan, IsDiagnosticPanelOpen, MobileColSpan and
        /// IsHalfScreen with the current ones and flags a re-render only when one differs; inside
        /// the switch, continue moves straight to the next parameter. The base call then assigns
        /// every parameter, including ViewModel through its setter. Example: ColSpan arriving as 8
        /// while already 8 leaves _shouldRender unchanged, while 6 sets it and stores 6.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            foreach (var parameter in parameters)
            {
                switch (parameter.Name)
                {
                    case "ColSpan":
                        var newColSpan = (int)parameter.Value;
                        if (ColSpan == newColSpan)
                            continue;
                        ColSpan = newColSpan;
                        _shouldRender = true;
                        break;
                    case "IsDiagnosticPanelOpen":
                        var isDiagnosticPanelOpen = (bool)parameter.Value;
                        if (IsDiagnosticPanelOpen == isDiagnosticPanelOpen)
                            continue;
                        IsDiagnosticPanelOpen = isDiagnosticPanelOpen;
                        _shouldRender = true;
                        break;
                    case "MobileColSpan":
                        var mobileColSpan = (int)parameter.Value;
                        if (MobileColSpan == mobileColSpan)
                            continue;
                        MobileColSpan = mobileColSpan;
                        _shouldRender = true;
                        break;
                    case "IsHalfScreen":
                        var isHalfScreen = (bool)parameter.Value;
                        if (IsHalfScreen != isHalfScreen)
                        {
                            IsHalfScreen = isHalfScreen;
                            _shouldRender = true;
                        }
                        break;
                }
            }
            
            return base.SetParametersAsync(parameters);
        }

        private int GetControlSpan(int colSpan) => colSpan;

        private bool _isChecked = false;

        /// <summary>
        /// Passed to UserStepControls as IsExpanded; a new value flags a render and requests it at
        /// once, while the same value does nothing.
        /// </summary>
        private bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                _shouldRender = true;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Starts true; read by ShouldRender, which Blazor consults for renders after the first.
        /// </summary>
        private bool _shouldRender = true;

        /// <summary>
        /// Once OnAfterRenderAsync has cleared the flag, render requests are dropped until
        /// something sets it again.
        /// </summary>
        protected override bool ShouldRender() => _shouldRender;

        /// <summary>
        /// Last known mobile state, seeded on the first render and compared in OnSizeChange so only
        /// transitions cause re-renders.
        /// </summary>
        private bool _isMobile;
        /// <summary>
        /// Subscription token from SizeManager, kept so Dispose can unsubscribe.
        /// </summary>
        private Guid? _token;

        protected override void OnInitialized()
        {
            // The handler can fire as soon as this returns, before the first render has seeded
            // _isMobile.
            _token = SizeManager.Subscribe(OnSizeChange);
            base.OnInitialized();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                _isMobile = this.SizeManager.IsMobile;
            }

            // Clearing the flag after every render means each further render needs a new reason to
            // set it.
            _shouldRender = false;
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Centers the step only when pinned steps exist and this one is not pinned; every other
        /// case aligns to the start.
        /// </summary>
        private Justify UserStepAlignment(bool isPinned, bool hasPinnedSteps)
        {
            if (!hasPinnedSteps)
            {
                return Justify.FlexStart;
            }

            if (IsPinned is false && hasPinnedSteps)
            {
                return Justify.Center;
            }

            return Justify.FlexStart;
        }

        private void UndoUserStep()
        {
            UndoUserStepCallback?.Invoke();
        }
        
        /// <summary>
        /// Re-renders only when the mobile state flips, for example false to true when SizeManager
        /// starts reporting mobile; the breakpoint argument itself is not read. StateHasChanged
        /// runs through InvokeAsync on the component's dispatcher.
        /// </summary>
        private void OnSizeChange(Breakpoint breakpoint)
        {
            if (SizeManager.IsMobile && !_isMobile)
            {
                _isMobile = true;
                _shouldRender = true;
                InvokeAsync(StateHasChanged);
            }
            else if (!SizeManager.IsMobile && _isMobile)
            {
                _isMobile = false;
                _shouldRender = true;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// An unpinned step shown beside pinned steps gets a 75% minimum width; otherwise no inline
        /// style is added.
        /// </summary>
        private string UserStepStyle(bool isPinned, bool hasPinnedSteps)
        {
            if (IsPinned is false && hasPinnedSteps)
            {
                return "min-width: 75%";
            }

            return string.Empty;
        }

        private string UserStepInnerContainerCardClass()
        {
            if (IsPinned is false)
            {
                return "userStepInnerContainerCard";
            }

            return "pinnedStepContainer";
        }

        private string UserStepInnerContainerStyle()
        {
            if (IsPinned is false)
            {
                return "height: 32px; width: 100%;";
            }

            return string.Empty;
        }

        /// <summary>
        /// Every PropertyChanged of the view model flags and requests a full re-render on the
        /// dispatcher; being async void, the event raiser does not wait for it.
        /// </summary>
        private async void OnPropertyChanged(object b, object e)
        {
            await InvokeAsync(() =>
            {
                _shouldRender = true;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Forwards focus requests to the current controls child on the dispatcher; nothing happens
        /// if no child has been captured yet. The returned task is handed to CatchAndLog instead of
        /// being awaited.
        /// </summary>
        private void OnFocusControlChange(object b, FocusControlEventArgs e)
        {
            InvokeAsync(() =>
            {
                _userStepControls?.FocusControl(e);
            }).CatchAndLog();
        }

        /// <summary>
        /// Detaches both view-model events and the size subscription so none of them calls back
        /// into this component after it is removed.
        /// </summary>
        public void Dispose()
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnPropertyChanged;
                _viewModel.OnFocusControl -= OnFocusControlChange;
            }
            if (_token is {} finalToken)
            {
                SizeManager.Unsubscribe(finalToken);
            }
        }

        /// <summary>
        /// The outer grid gets the userStepContainer class only when the drawer is disabled,
        /// otherwise an empty class.
        /// </summary>
        private string UserStepContainerStyle()
        {
            if (DrawerEnabled is false)
            {
                return $"userStepContainer";
            }

            return "";
        }

        /// <summary>
        /// Adds a 10px right margin to the inline paper unless the step is pinned.
        /// </summary>
        private string UserStepContainerStyle(bool isPinned)
        {
            if (IsPinned is true)
            {
                return string.Empty;
            }

            return "margin-right: 10px";
        }

        /// <summary>
        /// Used by the ViewModel setter to scroll the page to the top when a new step arrives
        /// inline.
        /// </summary>
        [Inject] private IScrollManager ScrollManager { get; set; }
    }
}
