/*
 * Renders the page that runs one workflow execution, picked by the routed ExecutionId, as a
 * hand-built render tree over an ExecutionViewModel created by ExecutionFactory.
 * OnParametersSetAsync builds that view model whenever the id changes and subscribes to its
 * property and transition events. Those handlers re-render, navigate elsewhere or open control
 * dialogs, and DisposeCurrentViewModel removes the same view model subscriptions. Until the view
 * model has a banner color, only a progress overlay and a navigation lock render; after that come
 * an app bar, an optional diagnostic panel, and either the user step with pinned steps or a
 * diagnostic status view. Keyboard shortcuts arrive through KeyEventService, scanner input comes
 * from a JavaScript module through OnKeyboardValue, and DisposeAsync tears down these
 * subscriptions and interop handles.
 */
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Pages.Execution.Controls.Grid;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Services;
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution;

/// <summary>
/// Implements IKeyListener so KeyEventService can route key presses to OnKeyDown. Implements
/// IAsyncDisposable so the renderer awaits DisposeAsync, which has to await JavaScript interop
/// calls.
/// </summary>
public class Execution : ComponentBase, IAsyncDisposable, IKeyListener
{
    /// <summary>
    /// Turns scanner characters into scanned values. It is fetched once in OnInitialized and fed by
    /// OnKeyCodeValue, so the same scanner is kept when the view model is rebuilt.
    /// </summary>
    private IWedgeScannerListener? _wedgeScanner;
    #region Injected properties

    [Inject] private ScrollLockService ScrollLock { get; set; }

    [Inject] private IDiagnosticIconHelper IconHelper { get; set; }

    [Inject] private UserLoggedInState UserLoggedInState { get; set; }

    /// <summary>
    /// Its RunMode decides whether the portal expand button is shown and whether pausing is offered
    /// at all. This check comes on top of the view model's own CanPause.
    /// </summary>
    [Inject] private IExecutionRunState ExecuteOnlyState { get; set; }

    /// <summary>
    /// Remembers, per user step identifier, whether the user expanded that step, so the choice is
    /// restored when that step is shown again.
    /// </summary>
    [Inject] private IUserStepExpandedProvider UserStepExpandedProvider { get; set; }

    [Inject] private ISnackbar Snackbar { get; set; }

    [Inject] private IViewInjector ViewInjector { get; set; }

    [Inject] private IJSRuntime Js { get; set; }

    [Inject] private IDialogService DialogService { get; set; }

    [Inject] private IColorHelper ColorHelper { get; set; }

    /// <summary>
    /// This navigation abstraction is asked whether to skip the leave-page check, and it performs
    /// the navigations this page triggers.
    /// </summary>
    [Inject] private INavigationManager NavigationManager { get; set; }

    [Inject] private KeyEventService KeyEventService { get; set; }

    /// <summary>
    /// Supplies the breakpoint, the mobile flag and the latest browser width. The resize
    /// subscription made in OnInitialized keeps the view model's measure spec current.
    /// </summary>
    [Inject] private WindowSizeManagerService SizeManager { get; set; }

    [Inject] private ExecutionFactory ExecutionFactory { get; set; }

    #endregion

    #region Fields (incl. parameters + refs)

    // Inboud from router
    [Parameter] public Guid ExecutionId { get; set; }
    /// <summary>
    /// The id the current view model was built for. OnParametersSetAsync compares it with
    /// ExecutionId so the view model is rebuilt only when the route id actually changes.
    /// </summary>
    private Guid _loadedExecutionId = Guid.Empty;

    // Interop handling
    private DotNetObjectReference<Execution>? _currentComponentReference;
    /// <summary>
    /// Handle returned by the JavaScript module's initialize call. DisposeAsync invokes its dispose
    /// function before releasing it.
    /// </summary>
    private IJSObjectReference? _keyBoardListenerInstance;
    /// <summary>
    /// Starts as an empty maybe so DisposeAsync can run even if the first render, which imports the
    /// module, never completed.
    /// </summary>
    private IMaybe<IJSObjectReference> _keyBoardListenerModule = Actually.No<IJSObjectReference>();
    /// <summary>
    /// Set by KeyEventService.Connect on the first render. Null means there is nothing to
    /// disconnect.
    /// </summary>
    private Guid? _connectionId;

    // External state fields / references
    private ExecutionViewModel? _viewModel;
    /// <summary>
    /// Reference captured while the pinned steps column renders. OnPropertyChanged tells it when a
    /// new user step arrives. It stays null until that column has rendered.
    /// </summary>
    private PinnedSteps? _pinnedSteps;

    /// <summary>
    /// True when the user step should take the full 12-column width. UpdateExpandedState recomputes
    /// it and ResizeUserStep flips it.
    /// </summary>
    private bool _shouldExpand;
    /// <summary>
    /// Subscription token from SizeManager.Subscribe, kept so DisposeAsync can unsubscribe.
    /// </summary>
    private Guid? _token;

    // Constants
    private readonly int _pinnedStepsSize = 100;
    /// <summary>
    /// Pixel edge of the square app icon box in the app bar. It is used both for the icon Size and
    /// in AppIconStyle.
    /// </summary>
    private readonly int _appIconSize = 44;
    /// <summary>
    /// The control dialog opened by the latest transition handler. OnPropertyChanged closes it when
    /// the user step changes, and OnDialogClosed clears it once that dialog closes.
    /// </summary>
    private IDialogReference? _currentControlDialog;

    /// <summary>
    /// SVG markup passed as the StartIcon of each undo button built by AddUndoButton.
    /// </summary>
    private const string UndoIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>";

    #endregion

    #region Getters / computed props

    /// <summary>
    /// False while no view model exists.
    /// </summary>
    private bool CanUndoUserStep => _viewModel?.CanGoBack ?? false;

    /// <summary>
    /// Column count for the user step: 12 only when the user asked to expand and the view model
    /// allows expansion, otherwise 8. Example: _shouldExpand true but CanExpandUserStep false gives
    /// 8.
    /// </summary>
    private int ColSpan => _shouldExpand && (_viewModel?.CanExpandUserStep ?? false) ? 12 : 8;

    /// <summary>
    /// Counts as busy until a view model exists. This keeps the overlay up and makes OnKeyDown and
    /// OnKeyboardValue ignore input.
    /// </summary>
    private bool IsBusy => _viewModel == null || _viewModel.IsBusy;

    /// <summary>
    /// True only when a pinned step is current and reports itself open.
    /// </summary>
    private bool HasPinnedOpen => GetPinned().TryGetValue(out var pinned) && pinned.IsOpen;

    private bool IsDiagnosticPanelOpen => GetDiagnosticPanel().IsSome();

    private bool HasPinnedSteps => _viewModel?.PinnedSteps.Any() ?? false;

    /// <summary>
    /// These Get helpers return an empty maybe while no view model exists, so the render code can
    /// test with TryGetValue instead of null checks.
    /// </summary>
    private IMaybe<PinnedStepViewModel> GetPinned() => _viewModel != null
        ? _viewModel.CurrentPinnedStep
        : Actually.No<PinnedStepViewModel>();

    private IMaybe<UserStepViewModel> GetUserStep() => _viewModel != null
        ? _viewModel.UserStepViewModel
        : Actually.No<UserStepViewModel>();

    private IMaybe<DiagnosticViewModel> GetDiagnosticState() => _viewModel != null
        ? _viewModel.DiagnosticViewModel
        : Actually.No<DiagnosticViewModel>();

    private IMaybe<DiagnosticPanelViewModel> GetDiagnosticPanel() => _viewModel != null
        ? _viewModel.DiagnosticPanelViewModel
        : Actually.No<DiagnosticPanelViewModel>();

    /// <summary>
    /// Empty when there is no view model or no transition. Otherwise it is the transition's
    /// progress message, which is itself optional.
    /// </summary>
    private IMaybe<string> ProgressMessage => _viewModel == null
        ? Actually.No<string>()
        : _viewModel.TransitionViewModel.Select(x => x.ProgressMessage).Otherwise(Actually.No<string>());

    #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals per call site so the renderer's diffing can match frames
    /// between renders. The overlay and the navigation lock render before the early return, so the
    /// lock is active even before the view model is ready.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ProgressOverlay>(0);
        builder.AddComponentParameter(1, "IsBusy", IsBusy);
        builder.AddComponentParameter(2, "LoadingMessage", ProgressMessage);
        builder.AddComponentParameter(3, "DisplayDelay", 500);
        builder.CloseComponent();

        builder.OpenComponent<NavigationLock>(4);
        // Every in-app navigation away from this page goes through HandleInternalNavigation, which
        // can cancel it.
        builder.AddComponentParameter(5, "OnBeforeInternalNavigation",
            EventCallback.Factory.Create<LocationChangingContext>(this, HandleInternalNavigation));
        builder.CloseComponent();

        // The presenter initializes the view model once the execution has started: until then only the overlay shows.
        if (_viewModel?.BannerColor == null)
        {
            return;
        }

        builder.OpenComponent<MudAppBar>(6);
        builder.AddComponentParameter(7, "Elevation", 1);
        builder.AddComponentParameter(8, "Gutters", false);
        // The app bar background comes from the banner color and its text from the matching
        // contrast color; see BannerColorStyle.
        builder.AddComponentParameter(9, "Style", BannerColorStyle(_viewModel.BannerColor.ToWebColor()));
        builder.AddComponentParameter(10, "Class", "appBar");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildAppBarContent);
        builder.CloseComponent();

        // The diagnostic panel renders between the app bar and the main content, and only while
        // the view model exposes one.
        if (GetDiagnosticPanel().TryGetValue(out var diagnosticPanel))
        {
            builder.OpenComponent<DiagnosticPanel>(12);
            builder.AddComponentParameter(13, "ViewModel", diagnosticPanel);
            builder.AddComponentParameter(14, "DiagnosticViewModel", GetDiagnosticState());
            builder.CloseComponent();
        }

        builder.OpenComponent<MudMainContent>(15);
        builder.AddComponentParameter(16, "Class", "diagnosticMainContent");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)BuildMainContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Only called after BuildRenderTree has checked the view model and its banner color, which is
    /// why the view model is dereferenced with the null-forgiving operator.
    /// </summary>
    private void BuildAppBarContent(RenderTreeBuilder builder)
    {
        // The back button appears only when the view model enables device back. It calls
        // DeviceBack directly, the same action HandleInternalNavigation tries first.
        if (_viewModel!.DeviceBackEnabled)
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", _viewModel.ExecutionStrings.Back);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudIconButton>(3);
                tooltip.AddComponentParameter(4, "id", "nc-execution-back");
                tooltip.AddComponentParameter(5, "Icon",
                    "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M21 11H6.83l3.58-3.59L9 6l-6 6 6 6 1.41-1.41L6.83 13H21v-2z\"/>");
                tooltip.AddComponentParameter(6, "Style", TextColorStyle);
                tooltip.AddComponentParameter(7, "Class", "userStepGoBackButton");
                tooltip.AddComponentParameter(8, "Edge", Edge.Start);
                tooltip.AddComponentParameter(9, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, _viewModel!.DeviceBack));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // App icon
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "style", AppIconStyle());
        builder.OpenComponent<IconComponent>(12);
        builder.AddComponentParameter(13, "Icon", _viewModel.AppIcon);
        builder.AddComponentParameter(14, "Size", _appIconSize);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudText>(15);
        builder.AddComponentParameter(16, "Typo", Typo.h6);
        builder.AddComponentParameter(17, "Class", "userStepTitle");
        builder.AddComponentParameter(18, "Style", TextColorStyle);
        builder.AddAttribute(19, "ChildContent",
            (RenderFragment)(title => title.AddContent(20, _viewModel!.WorkflowName)));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(21);
        builder.CloseComponent();

        // Button group
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "applicationExecutionButtonGroup");

        // The diagnostic toggle appears only when the view model allows it. Its CSS class switches
        // with the panel state through GetDiagnosticPanelButtonClass.
        if (_viewModel.CanToggleDiagnosticMode)
        {
            builder.OpenComponent<MudTooltip>(24);
            builder.AddComponentParameter(25, "Text", _viewModel.ExecutionStrings.DiagnosticModeToggle);
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudIconButton>(27);
                tooltip.AddComponentParameter(28, "id", "nc-execution-diagnostic");
                tooltip.AddComponentParameter(29, "Icon",
                    "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M22,20.59l-4.69-4.69C18.37,14.55,19,12.85,19,11c0-4.42-3.58-8-8-8c-4.08,0-7.44,3.05-7.93,7h2.02C5.57,7.17,8.03,5,11,5 c3.31,0,6,2.69,6,6s-2.69,6-6,6c-2.42,0-4.5-1.44-5.45-3.5H3.4C4.45,16.69,7.46,19,11,19c1.85,0,3.55-0.63,4.9-1.69L20.59,22 L22,20.59z\"/><polygon points=\"8.43,9.69 9.65,15 11.29,15 12.55,11.22 13.5,13.5 15.5,13.5 15.5,12 14.5,12 13.25,9 11.71,9 10.59,12.37 9.35,7 7.7,7 6.45,11 1,11 1,12.5 7.55,12.5\"/></g></g>");
                tooltip.AddComponentParameter(30, "Style", ButtonStyle);
                tooltip.AddComponentParameter(31, "Class", GetDiagnosticPanelButtonClass());
                tooltip.AddComponentParameter(32, "Edge", Edge.Start);
                tooltip.AddComponentParameter(33, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDiagnosticPanel));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // The expand toggle is offered only on the large and extra-large breakpoints, and only
        // when the view model allows expansion.
        if (_viewModel.CanExpandUserStep && SizeManager.CurrentBreakpoint is Breakpoint.Lg or Breakpoint.Xl)
        {
            builder.OpenComponent<MudTooltip>(34);
            builder.AddComponentParameter(35, "Text", GetExpandCollapseString());
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudIconButton>(37);
                tooltip.AddComponentParameter(38, "id", "nc-execution-expand-collapse");
                tooltip.AddComponentParameter(39, "Class", "expandCollapseButton");
                tooltip.AddComponentParameter(40, "Style", IconButtonStyle);
                tooltip.AddComponentParameter(41, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, ResizeUserStep));
                tooltip.AddAttribute(42, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<IconComponent>(43);
                    content.AddComponentParameter(44, "Icon", GetExpandCollapseIcon());
                    content.AddComponentParameter(45, "Size", 44);
                    content.CloseComponent();
                }));
                tooltip.CloseComponent();
            }));
            builder.CloseComponent();
        }

        // Shown purely by run mode. A click calls the global postExecutionExpand JavaScript
        // function through ResizePortalModal.
        if (ExecuteOnlyState.RunMode.ShowPortalExpand())
        {
            builder.OpenComponent<MudIconButton>(46);
            builder.AddComponentParameter(47, "id", "nc-execution-portal-expand-collapse");
            builder.AddComponentParameter(48, "Class", "expandCollapseButton");
            builder.AddComponentParameter(49, "Style", IconButtonStyle);
            builder.AddComponentParameter(50, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, ResizePortalModal));
            builder.AddComponentParameter(51, "Icon",
                "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M6 14c-.55 0-1 .45-1 1v3c0 .55.45 1 1 1h3c.55 0 1-.45 1-1s-.45-1-1-1H7v-2c0-.55-.45-1-1-1zm0-4c.55 0 1-.45 1-1V7h2c.55 0 1-.45 1-1s-.45-1-1-1H6c-.55 0-1 .45-1 1v3c0 .55.45 1 1 1zm11 7h-2c-.55 0-1 .45-1 1s.45 1 1 1h3c.55 0 1-.45 1-1v-3c0-.55-.45-1-1-1s-1 .45-1 1v2zM14 6c0 .55.45 1 1 1h2v2c0 .55.45 1 1 1s1-.45 1-1V6c0-.55-.45-1-1-1h-3c-.55 0-1 .45-1 1z\"/>");
            builder.CloseComponent();
        }

        // Reload and quit depend only on the view model's flags.
        if (_viewModel.CanReload)
        {
            builder.OpenComponent<MudTooltip>(52);
            builder.AddComponentParameter(53, "Text", _viewModel.ExecutionStrings.Reload);
            builder.AddAttribute(54, "ChildContent",
                BuildToolbarButton("nc-execution-reload", _viewModel.Reload, "refresh"));
            builder.CloseComponent();
        }

        // Pause needs both a run mode that can be paused and the view model's CanPause.
        if (ExecuteOnlyState.RunMode.CanBePaused() && _viewModel.CanPause)
        {
            builder.OpenComponent<MudTooltip>(55);
            builder.AddComponentParameter(56, "Text", _viewModel.ExecutionStrings.Pause);
            builder.AddAttribute(57, "ChildContent",
                BuildToolbarButton("nc-execution-pause", _viewModel.Pause, "pause"));
            builder.CloseComponent();
        }

        if (_viewModel.CanQuit)
        {
            builder.OpenComponent<MudTooltip>(58);
            builder.AddComponentParameter(59, "Text", _viewModel.ExecutionStrings.Exit);
            builder.AddAttribute(60, "ChildContent",
                BuildToolbarButton("nc-execution-exit", _viewModel.Quit, "quit"));
            builder.CloseComponent();
        }

        builder.CloseElement(); // Button group
    }

    /// <summary>
    /// Builds an icon button as a fragment. Its sequence numbers start at 0 because it renders as
    /// the tooltip's child content, which has its own frame sequence. That lets reload, pause and
    /// quit reuse it.
    /// </summary>
    private RenderFragment BuildToolbarButton(string id, Action onClick, string icon) => builder =>
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddComponentParameter(1, "id", id);
        builder.AddComponentParameter(2, "Class", "expandCollapseButton");
        builder.AddComponentParameter(3, "Style", IconButtonStyle);
        builder.AddComponentParameter(4, "Edge", Edge.Start);
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<IconComponent>(7);
            content.AddComponentParameter(8, "Icon", icon);
            content.AddComponentParameter(9, "Size", 42);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Chooses one view in priority order: the user step grid if a user step exists; otherwise,
    /// from the diagnostic event, an error, a script step, a breakpoint, or finally the
    /// end-of-application view. Each diagnostic branch uses its own range of sequence numbers (10s,
    /// 40s, 70s, 90s), so switching branches never reuses frames of a different shape.
    /// </summary>
    private void BuildMainContent(RenderTreeBuilder builder)
    {
        if (GetUserStep().TryGetValue(out var userStep))
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Spacing", 0);
            builder.AddComponentParameter(2, "Style", "overflow-x: hidden;");
            builder.AddAttribute(3, "ChildContent", BuildUserStepGrid(userStep));
            builder.CloseComponent();
            return;
        }

        // With neither a user step nor a diagnostic event, the main area stays empty.
        if (!GetDiagnosticState().TryGetValue(out var diagnostic) || diagnostic.Event == null)
        {
            return;
        }

        // An error shows the application error text, the failing step name and its message.
        if (diagnostic.Event.TryGetError(out var error))
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "diagnosticState");
            builder.OpenComponent<MudImage>(12);
            builder.AddComponentParameter(13, "Src", IconHelper.GetErrorIcon());
            builder.AddComponentParameter(14, "Class", "diagnosticStateIcon");
            builder.CloseComponent();

            builder.OpenComponent<MudText>(15);
            builder.AddComponentParameter(16, "Typo", Typo.h6);
            builder.AddAttribute(17, "ChildContent",
                (RenderFragment)(text => text.AddContent(18, _viewModel!.ExecutionStrings.ApplicationError)));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(19);
            builder.AddComponentParameter(20, "Typo", Typo.subtitle1);
            builder.AddAttribute(21, "ChildContent",
                (RenderFragment)(text => text.AddContent(22,
                    _viewModel!.ExecutionStrings.StepNameText + ": " + error.Value.StepName)));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(23);
            builder.AddComponentParameter(24, "Typo", Typo.body1);
            builder.AddComponentParameter(25, "Class", "diagnosticStateMessage");
            builder.AddAttribute(26, "ChildContent",
                (RenderFragment)(text => text.AddContent(27, error.Value.ErrorMessage)));
            builder.CloseComponent();

            // Plain undo is preferred. The diagnostic undo, which the view model flags as having
            // consequences, is offered only when plain undo isn't possible.
            if (CanUndoUserStep)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "diagnosticStateButtonContainer");
                AddUndoButton(builder, 30, UndoUserStep);
                builder.CloseElement();
            }
            else if (diagnostic.CanGoBackWithConsequences)
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "diagnosticStateButtonContainer");
                AddUndoButton(builder, 33, UndoInDiagnostic);
                builder.CloseElement();
            }

            builder.CloseElement();
            return;
        }

        // Script steps show the script read-only, next to a smaller 32 px breakpoint icon, with no
        // diagnostic undo.
        if (diagnostic.Event.TryGetScript(out var scriptStepName, out var script))
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "diagnosticState scriptStep");

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "scriptStepInfo");
            builder.OpenComponent<MudImage>(44);
            builder.AddComponentParameter(45, "Src", IconHelper.GetBreakPointIcon(BreakPointType.Script));
            builder.AddComponentParameter(46, "Height", (int?)32);
            builder.AddComponentParameter(47, "Width", (int?)32);
            builder.CloseComponent();
            builder.OpenComponent<MudText>(48);
            builder.AddComponentParameter(49, "Typo", Typo.h6);
            builder.AddAttribute(50, "ChildContent", (RenderFragment)(text =>
            {
                text.AddContent(51, scriptStepName);
                text.AddContent(52, " - ");
                text.AddContent(53, BreakPointType.Script.GetName());
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<ScriptView>(54);
            builder.AddComponentParameter(55, "Script", script);
            builder.AddComponentParameter(56, "CssClass", "scriptStepView");
            builder.AddComponentParameter(57, "IsReadonly", true);
            builder.CloseComponent();

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "diagnosticStateButtonContainer");
            if (CanUndoUserStep)
            {
                AddUndoButton(builder, 60, UndoUserStep);
            }
            builder.CloseElement();

            builder.CloseElement();
            return;
        }

        // TryGetBreakPointName fills these through ref parameters, so they need initial values.
        string? stepName = null;
        BreakPointType type = default;
        if (diagnostic.Event.TryGetBreakPointName(ref stepName, ref type))
        {
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "diagnosticState");
            builder.OpenComponent<MudImage>(72);
            builder.AddComponentParameter(73, "Src", IconHelper.GetBreakPointIcon(type));
            builder.AddComponentParameter(74, "Height", (int?)80);
            builder.AddComponentParameter(75, "Width", (int?)80);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(76);
            builder.AddComponentParameter(77, "Typo", Typo.h6);
            builder.AddAttribute(78, "ChildContent", (RenderFragment)(text => text.AddContent(79, stepName)));
            builder.CloseComponent();

            builder.OpenComponent<MudText>(80);
            builder.AddComponentParameter(81, "Typo", Typo.subtitle2);
            builder.AddComponentParameter(82, "Class", "diagnosticStateBreakpointType");
            builder.AddAttribute(83, "ChildContent", (RenderFragment)(text => text.AddContent(84, type.GetName())));
            builder.CloseComponent();

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "diagnosticStateButtonContainer");
            if (CanUndoUserStep)
            {
                AddUndoButton(builder, 87, UndoUserStep);
            }
            builder.CloseElement();

            builder.CloseElement();
            return;
        }

        // End of the application
        builder.OpenElement(90, "div");
        // Reached when the diagnostic event is neither an error, a script nor a breakpoint. The
        // Exit button here calls Quit, which does nothing unless CanQuit is true.
        builder.AddAttribute(91, "class", "diagnosticState");
        builder.OpenComponent<MudImage>(92);
        builder.AddComponentParameter(93, "Src", IconHelper.GetStartIcon());
        builder.AddComponentParameter(94, "Class", "diagnosticStateIcon");
        builder.CloseComponent();

        builder.OpenComponent<MudText>(95);
        builder.AddComponentParameter(96, "Typo", Typo.h6);
        builder.AddAttribute(97, "ChildContent",
            (RenderFragment)(text => text.AddContent(98, _viewModel!.ExecutionStrings.ApplicationEnd)));
        builder.CloseComponent();

        builder.OpenElement(99, "div");
        builder.AddAttribute(100, "class", "diagnosticStateButtonContainer");
        if (CanUndoUserStep)
        {
            AddUndoButton(builder, 101, UndoUserStep);
        }

        builder.OpenComponent<MudButton>(102);
        builder.AddComponentParameter(103, "Color", MudBlazor.Color.Primary);
        builder.AddComponentParameter(104, "Style", "text-transform: none");
        builder.AddComponentParameter(105, "Variant", Variant.Filled);
        builder.AddComponentParameter(106, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Quit));
        builder.AddAttribute(107, "ChildContent",
            (RenderFragment)(text => text.AddContent(108, _viewModel!.ExecutionStrings.Exit)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives the button its own sequence space, so the fixed numbers 0 to 11 inside
    /// cannot clash with the caller's numbers. The caller's sequence argument tells each call site
    /// apart.
    /// </summary>
    private void AddUndoButton(RenderTreeBuilder builder, int sequence, Action onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "id", "nc-execution-undo");
        builder.AddComponentParameter(2, "StartIcon", UndoIcon);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Color", MudBlazor.Color.Primary);
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudText>(7);
            content.AddComponentParameter(8, "Typo", Typo.body2);
            content.AddComponentParameter(9, "Class", "diagnosticStateBackButtonText");
            content.AddAttribute(10, "ChildContent",
                (RenderFragment)(text => text.AddContent(11, _viewModel!.ExecutionStrings.Previous)));
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The pinned and user step columns take their lg widths from PinnedStepSize and UserStepSize,
    /// which always add up to 12. On xs and sm each column takes the full row. Without pinned
    /// steps, only the user step column renders.
    /// </summary>
    private RenderFragment BuildUserStepGrid(UserStepViewModel userStep) => builder =>
    {
        if (HasPinnedSteps)
        {
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", 12);
            builder.AddComponentParameter(2, "sm", 12);
            builder.AddComponentParameter(3, "lg", PinnedStepSize());
            builder.AddComponentParameter(4, "Style", PinnedStepContainerStyle());
            builder.AddComponentParameter(5, "Class", GetPinnedStepSizeClass());
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenElement(7, "div");
                item.AddAttribute(8, "style", PinnedStepStyle());
                item.OpenComponent<PinnedSteps>(9);
                item.AddComponentParameter(10, "ViewModel", _viewModel);
                item.AddComponentParameter(11, "ScrollbarVisibility",
                    EventCallback.Factory.Create<bool>(this, ScrollbarVisibility));
                // Captures the PinnedSteps instance so OnPropertyChanged can call UserStepUpdated
                // on it.
                item.AddComponentReferenceCapture(12, value => _pinnedSteps = (PinnedSteps)value);
                item.CloseComponent();
                item.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudItem>(13);
        builder.AddComponentParameter(14, "xs", 12);
        builder.AddComponentParameter(15, "sm", 12);
        builder.AddComponentParameter(16, "lg", UserStepSize());
        builder.AddComponentParameter(17, "Style", UserStepContainerStyle());
        builder.AddComponentParameter(18, "Class", "userStepContainerDiagnostic");
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenElement(20, "div");
            item.AddAttribute(21, "style", UserStepStyle());
            item.AddAttribute(22, "class", "userStepOuterContainer");
            item.OpenComponent<UserStep>(23);
            item.AddComponentParameter(24, "ColSpan", ColSpan);
            item.AddComponentParameter(25, "MobileColSpan", GetMobilePinnedStepColSpan());
            item.AddComponentParameter(26, "ViewModel", userStep);
            item.AddComponentParameter(27, "RenderAsDialog", false);
            item.AddComponentParameter(28, "HasPinnedSteps", HasPinnedSteps);
            item.AddComponentParameter(29, "IsDiagnosticPanelOpen", IsDiagnosticPanelOpen);
            item.AddComponentParameter(30, "CanUndo", CanUndoUserStep);
            item.AddComponentParameter(31, "UndoUserStepCallback", (Action)UndoUserStep);
            item.AddComponentParameter(32, "ScrollbarVisibility",
                EventCallback.Factory.Create<bool>(this, ScrollbarVisibility));
            item.CloseComponent();
            item.CloseElement();
        }));
        builder.CloseComponent();
    };

    #endregion

    #region Lifecycle

    /// <summary>
    /// Runs once per component instance. The resize subscription outlives view model reloads and is
    /// removed only in DisposeAsync.
    /// </summary>
    protected override void OnInitialized()
    {
        _wedgeScanner = ViewInjector.GetWedgeScannerListener();
        _token = SizeManager.Subscribe(ResizeListenerOnResized);
        base.OnInitialized();
    }

    /// <summary>
    /// The router keeps this component when only the route id changes, for instance after
    /// OnTransitionedToSubWorkflow navigates to a job. So a changed id tears down the old view
    /// model and builds a new one. The start info is set before OnInitialize creates the view
    /// model, and the id is recorded last.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (_loadedExecutionId != ExecutionId)
        {
            DisposeCurrentViewModel();
            ViewInjector.SetExecutionStartInfo(new ExecutionStartInfo((ExecutionId)ExecutionId, Actually.No<AppVersionReference>()));
            OnInitialize();
            _loadedExecutionId = ExecutionId;
        }
        await base.OnParametersSetAsync();
    }
    /// <summary>
    /// While a view model exists, this cancels every internal navigation unless the navigation
    /// manager says to skip the check. It then maps the attempt to one action in priority order:
    /// device back, go back a step, pause for a local user when allowed, or quit. Example: with
    /// device back disabled, no step to return to, a local user and pausing allowed, a back
    /// navigation becomes Pause.
    /// </summary>
    private Task HandleInternalNavigation(LocationChangingContext context)
    {
        if (_viewModel == null || NavigationManager.SkipNextTransitionCheck())
        {
            return Task.CompletedTask;
        }
        
        context.PreventNavigation();

        if (_viewModel.DeviceBackEnabled)
        {
            _viewModel.DeviceBack();
        }
        else if (_viewModel.CanGoBack)
        {
            _viewModel.GoBack();
        }
        else if (UserLoggedInState.UserType == UserType.Local && ExecuteOnlyState.RunMode.CanBePaused() && _viewModel.CanPause)
        {
            _viewModel.Pause();
        }
        else
        {
            Quit();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Marks the diagnostic toggle as active while the panel is open; otherwise the class is empty.
    /// </summary>
    private string GetDiagnosticPanelButtonClass()
    {
        if (!IsDiagnosticPanelOpen)
        {
            return "";
        }

        return "activeDiagnosticButton";
    }

    /// <summary>
    /// Creates the view model and wires every event that DisposeCurrentViewModel later unhooks. It
    /// then lets the view model check its state and pushes the current expand state and browser
    /// width. Any exception during this setup is written to the console and the user is sent home.
    /// </summary>
    private void OnInitialize()
    {
        try
        {
            _viewModel = ExecutionFactory.Create();
            _viewModel.PropertyChanged += OnPropertyChanged;
            _viewModel.TransitionedToSubworkflow += OnTransitionedToSubWorkflow;
            _viewModel.TransitionedToSubTaskDialog += OnTransitionedToSubTaskDialog;
            _viewModel.TransitionedToPreviousView += OnTransitionedToPreviousView;
            _viewModel.TransitionedToHomeView += TransitionedToHomeView;
            _viewModel.TransitionedToContentView += TransitionToContentView;
            _viewModel.TransitionedToInboxView += TransitionToInboxView;
            _viewModel.TransitionedToGridAddRowDetailView += TransitionedToGridAddRowDetailView;
            _viewModel.TransitionedToListSelectionView += TransitionedToListSelectionView;
            _viewModel.TransitionedToSignatureView += TransitionedToSignatureView;
            _viewModel.TransitionedToAnnotationView += TransitionedToAnnotationView;
            _viewModel.DisplayCheckpoint += OnDisplayCheckpoint;
            _viewModel.StateCheck();
            // Lets OnDialogClosed drop _currentControlDialog when that dialog closes.
            DialogService.OnDialogCloseRequested += OnDialogClosed;
            UpdateExpandedState();
            ScreenSizeChanged(SizeManager.LatestBrowserWidth);
        }
        catch (Exception e)
        {
            Console.WriteLine($"Caught error: {e.Message}");
            NavigationManager.NavigateToHome();
        }
    }

    /// <summary>
    /// Compares references, so closing some other dialog leaves the tracked control dialog in
    /// place.
    /// </summary>
    private void OnDialogClosed(IDialogReference dialogRef, DialogResult result)
    {
        if (dialogRef == _currentControlDialog)
        {
            _currentControlDialog = null;
        }
    }

    /// <summary>
    /// Used by Ctrl+Enter. It triggers the user step's default button if a user step is shown.
    /// </summary>
    private void NavigateToNextUserStep()
    {
        if (GetUserStep().TryGetValue(out var userStep))
        {
            userStep.ClickDefaultUserStepButton();
        }
    }
    /// <summary>
    /// Undo through the diagnostic view model, used in the error view when plain undo isn't
    /// available.
    /// </summary>
    private void UndoInDiagnostic()
    {
        _viewModel?.DiagnosticViewModel.IfSome(x => x.Undo());
    }

    private void UndoUserStep()
    {
        _viewModel?.GoBack();
    }

    /// <summary>
    /// JavaScript interop is only available after rendering, so the keyboard listener module is
    /// imported on the first render. Its initialize call receives a .NET reference to this
    /// component, through which it calls OnKeyboardValue, plus a flag that is true only when the
    /// view model forces the wedge listener on. The component then registers with KeyEventService,
    /// which calls OnKeyDown.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _keyBoardListenerModule =
                await Js.ImportModule("./_content/Client.Web.Component.Shared/KeyboardListener.js");
            _currentComponentReference = DotNetObjectReference.Create(this);

            if (_keyBoardListenerModule.TryGetValue(out var module))
            {
                _keyBoardListenerInstance = await module.InvokeAsync<IJSObjectReference>("initialize",
                    _currentComponentReference,
                    _viewModel?.WedgeListenerMode == ScannerWedgeListenerMode.ForceOn);
            }

            _connectionId = KeyEventService.Connect(this, 1);
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Quit is ignored without CanQuit, so callers such as the Exit button, Ctrl+Alt+Q and
    /// HandleInternalNavigation need no check of their own.
    /// </summary>
    private void Quit()
    {
        if (_viewModel != null && _viewModel.CanQuit)
        {
            _viewModel.Quit();
        }
    }

    #endregion

    /// <summary>
    /// On Keyboard key down.
    /// </summary>
    /// <returns>True when handled, false when not.</returns>
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Auto-repeated key-down events are reported as unhandled, so holding a key fires each
        // shortcut only once.
        if (args.Repeat)
        {
            return new ValueTask<bool>(false);
        }

        if (IsBusy)
        {
            return new ValueTask<bool>(false);
        }

        // Single-character keys are lowercased so Ctrl+Alt+Q still matches "q" when Shift or Caps
        // Lock is on. Named keys such as "Enter" stay as they are.
        var key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;

        switch (key)
        {
            // Ctrl+Alt+Q quits and Ctrl+Alt+H pauses; both need a view model. Returning true marks
            // the key as handled for KeyEventService.
            case "q":
                if (args.CtrlKey && args.AltKey && _viewModel is not null)
                {
                    Quit();
                    return new ValueTask<bool>(true);
                }

                break;

            case "h":
                if (args.CtrlKey && args.AltKey && _viewModel is not null)
                {
                    _viewModel.Pause();
                    return new ValueTask<bool>(true);
                }

                break;

            // Ctrl+Enter clicks the user step's default button. It returns true even when no user
            // step is shown.
            case "Enter":
                if (args.CtrlKey)
                {
                    NavigateToNextUserStep();
                    return new ValueTask<bool>(true);
                }

                break;
        }

        return new ValueTask<bool>(false);
    }

    #region Event handling

    /// <summary>
    /// Hands the width to the view model as a measure spec, then re-renders because the
    /// breakpoint-dependent layout changes too.
    /// </summary>
    private void ScreenSizeChanged(int width)
    {
        _viewModel?.SetMeasureSpecifications(new MeasureSpec(width));
        StateHasChanged();
    }

    // If there are pinned step, set the scrollbar's visibility. We use css to hide it already in normal
    // cases but for pinned steps we need to calculate the size/width of it for the animations and this
    // leaves it to open/close when initiated (if the scrollbar is present).
    private async Task ScrollbarVisibility(bool show)
    {
        // Skipped only when showing the scrollbar while a pinned step is open on mobile; a request
        // to hide is always forwarded. Example: show true, pinned step open, desktop shows the
        // body scrollbar, while the same on mobile leaves it as it is.
        if (!show || HasPinnedOpen is false || (HasPinnedOpen && !SizeManager.GetIsMobile()))
        {
            await ScrollLock.SetScrollbarVisibility(show, ScrollLockElement.Body);
        }
    }

    /// <summary>
    /// The breakpoint argument is not used; the latest browser width is read from SizeManager
    /// instead.
    /// </summary>
    private void ResizeListenerOnResized(Breakpoint breakpoint)
    {
        ScreenSizeChanged(SizeManager.LatestBrowserWidth);
    }

    private async void OnPropertyChanged(object? _, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // View model events may arrive outside the renderer's synchronization context, so the work
        // is marshalled through InvokeAsync before any state changes or rendering.
        await InvokeAsync(() =>
        {
            // A new user step or a change in expandability recomputes _shouldExpand before
            // rendering.
            if (e.PropertyName is nameof(ExecutionViewModel.UserStepViewModel)
                or nameof(ExecutionViewModel.CanExpandUserStep))
            {
                UpdateExpandedState();
            }

            // When a new user step is present, the pinned steps are told, and any control dialog
            // opened for the previous step is closed.
            if (e.PropertyName == nameof(ExecutionViewModel.UserStepViewModel)
                && GetUserStep().IsSome())
            {
                _pinnedSteps?.UserStepUpdated();
                if (_currentControlDialog is not null)
                {
                    DialogService.Close(_currentControlDialog);
                }
            }

            StateHasChanged();
        });
    }

    private void UpdateExpandedState()
    {
        // Expanded only when a user step with a control layout exists and the provider remembers
        // that step as expanded. Otherwise it is false, which also resets the state when the user
        // step disappears.
        _shouldExpand = GetUserStep().TryGetValue(out var userStep)
                        && userStep.ControlLayout != null
                        && UserStepExpandedProvider.IsExpanded(userStep.UserStepIdentifier);
    }

    /// <summary>
    /// Starts a sub workflow by storing its start info and navigating to its execution route.
    /// OnParametersSetAsync then sees the new id and swaps the view model.
    /// </summary>
    private void OnTransitionedToSubWorkflow(object? sender, TransitionedToSubworkflowExecutionViewEventArgs e)
    {
        var jobId = (ExecutionId)e.JobId;
        ViewInjector.SetExecutionStartInfo(new ExecutionStartInfo(jobId, Actually.No<AppVersionReference>()));
        NavigationManager.NavigateToExecution(jobId);
    }
    
    /// <summary>
    /// Opens the sub task dialog for the errand list and waits for it to close. If it wasn't
    /// cancelled and a user step still exists, the sub task list item in that step with the same
    /// ErrandListId is refreshed; if none matches, nothing happens.
    /// </summary>
    private async void OnTransitionedToSubTaskDialog(object? _, TransitionedToErrandListViewEventArgs args)
    {
        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraExtraLarge,
            Position = DialogPosition.Center,
            FullWidth = true,
            NoHeader = true
        };

        var parameters = new DialogParameters
        {
            { "ErrandListId", args.ErrandListId }
        };

        _currentControlDialog = await DialogService.ShowAsync<SubTaskDialog>(string.Empty, parameters, options);

        var result = await _currentControlDialog.Result;
        if (_viewModel?.UserStepViewModel.TryGetValue(out var userStep) != true
            || result == null)
        {
            return;
        }

        var listItemVm = userStep.Rows
            .SelectMany(r => r.Controls)
            .Where(c => c is SubTaskListItemViewModel)
            .Cast<SubTaskListItemViewModel>()
            .FirstOrDefault(vm =>
                vm.Identity.Equals(args.ErrandListId)
            );

        if (!result.Canceled)
        {
            listItemVm?.Refresh();
        }
    }

    private async void OnTransitionedToPreviousView(object? _, EventArgs __)
    {
        // Navigation triggered by the view model runs through InvokeAsync on the renderer's
        // context, like the home, content and inbox handlers below.
        await InvokeAsync(() =>
        {
            NavigationManager.Backwards();
        });
    }

    private async void TransitionedToHomeView(object? _, TransitionedToHomeViewEventArgs e)
    {
        await InvokeAsync(() => NavigationManager.NavigateToHome());
    }

    private async void TransitionToContentView(object? sender, TransitionedToContentViewEventArgs e)
    {
        await InvokeAsync(() =>
        {
            NavigationManager.NavigateToAppPackage(e.PackageId);
        });
    }

    /// <summary>
    /// Goes to the package inbox when the event names a package, otherwise to the home inbox. The
    /// inbox transition is passed either way.
    /// </summary>
    private async void TransitionToInboxView(object? sender, TransitionedToInboxViewEventArgs e)
    {
        await InvokeAsync(() =>
        {
            if (e.PackageId.TryGetValue(out var packageId))
            {
                NavigationManager.NavigateToPackageInbox(packageId, e.InboxTransition);
            }
            else
            {
                NavigationManager.NavigateToHomeInbox(e.InboxTransition);
            }
        });
    }

    /// <summary>
    /// Flips the expand state and stores it under the current user step's identifier, so
    /// UpdateExpandedState restores it when that step comes back.
    /// </summary>
    private void ResizeUserStep()
    {
        _shouldExpand = !_shouldExpand;
        if (_viewModel?.UserStepViewModel.TryGetValue(out var userStep) == true)
        {
            UserStepExpandedProvider.PutExpandState(userStep.UserStepIdentifier, _shouldExpand);
        }

        StateHasChanged();
    }

    private async Task ResizePortalModal()
    {
        await Js.InvokeVoidAsync("postExecutionExpand");
    }

    private string GetExpandCollapseIcon()
    {
        // A ColSpan of 12 means the step is expanded, so the button offers collapse; any other
        // width offers expand.
        return ColSpan != 12
            ? "expand"
            : "collapse";
    }

    private string GetExpandCollapseString()
    {
        // The tooltip text follows the same rule as the icon. It is null when no view model
        // exists.
        return ColSpan != 12
            ? _viewModel?.ExecutionStrings.ExpandUserStep
            : _viewModel?.ExecutionStrings.CollapseUserStep;
    }

    private string GetColor()
    {
        // Contrast color for the banner, falling back to black's web color when there is no banner
        // color. The text, button and icon styles all use it.
        return ColorHelper.GetContrastRgbColor((_viewModel?.BannerColor).ToWebColor() ?? ColorCode.Black.ToWebColor());
    }

    // Regular mode + Hidden pinnedstep = 12
    // Regular mode + Expanded pinnedstep = 11
    // Minimized pinnedstep mode = 9 / 7 (full/half screen)
    private int UserStepSize()
    {
        // Together with PinnedStepSize, the lg widths always total 12: 7+5 for half screen with a
        // pinned step open, 9+3 for full screen, 11+1 with pinned steps closed, and 12+0 without
        // pinned steps.
        if (HasPinnedOpen)
        {
            return _viewModel!.HalfScreen ? 7 : 9;
        }

        if (HasPinnedSteps)
        {
            return 11;
        }

        return 12;
    }

    // Regular mode + Hidden pinnedstep = 0
    // Regular mode + Expanded pinnedstep = 1
    // Minimized pinnedstep mode = 3 / 5 (full/half screen)
    private int PinnedStepSize()
    {
        // Half screen gives the pinned column more room, the reverse of UserStepSize.
        if (HasPinnedOpen)
        {
            return _viewModel!.HalfScreen ? 5 : 3;
        }

        if (HasPinnedSteps)
        {
            return 1;
        }

        return 0;
    }

    private string UserStepContainerStyle()
    {
        // With pinned steps, an open pinned step leaves the user step a 70% minimum width. An
        // expanded user step leaves room for the 100 px pinned strip set by _pinnedStepsSize.
        // Every other case fills 100%.
        if (!HasPinnedSteps)
        {
            return "min-width: 100%;";
        }

        if (HasPinnedOpen)
        {
            return "min-width: 70%;";
        }

        if (HasPinnedSteps && _shouldExpand)
        {
            return $"min-width: calc(100% - {_pinnedStepsSize}px)";
        }

        return "min-width: 100%;";
    }

    private string PinnedStepContainerStyle()
    {
        // An open pinned step on desktop without the diagnostic panel is positioned relatively at
        // most 30% wide, or 30% less the 100 px strip when the user step is neither expanded nor
        // half screen. On mobile or with the diagnostic panel open, it goes full width. Otherwise
        // it is an 80 px strip: relative when expanded so it takes layout space, and absolute
        // otherwise, which takes it out of the flow.
        if (HasPinnedOpen && !SizeManager.IsMobile && !IsDiagnosticPanelOpen)
        {
            return "position: relative !important; max-width: " +
                   (_shouldExpand || _viewModel!.HalfScreen ? "30%" : $"calc(30% - {_pinnedStepsSize}px)");
        }

        if (SizeManager.IsMobile || IsDiagnosticPanelOpen)
        {
            return "position: relative; max-width: 100%; min-width: 0";
        }

        return (_shouldExpand ? "position: relative;" : "position: absolute;") + "; max-width: 80px; min-width: 0";
    }

    private int GetMobilePinnedStepColSpan()
    {
        // Column span handed to UserStep for mobile: 12 whenever pinned steps exist, 0 otherwise.
        if (HasPinnedOpen)
        {
            return 12;
        }

        if (HasPinnedSteps)
        {
            return 12;
        }

        return 0;
    }
    
    /// <summary>
    /// These styles are recomputed on each access, so the colors follow banner changes on every
    /// render.
    /// </summary>
    private string TextColorStyle => $"color: {GetColor()}";
    private string ButtonStyle => $"color: {GetColor()}; margin: 2px; padding: 8px !important;";
    private string IconButtonStyle => $"color: {GetColor()};";

    // Calculate a matching color. It will be 12% of the banner.
    private string BannerColorStyle(string color)
    {
        // Example: a contrast color of 255,255,255 gives --button-toggle-background
        // rgba(255,255,255, 0.12). The text uses the contrast color itself, and the background
        // uses the banner color, or black when there is none.
        var contrastColorCode = ColorHelper.GetContrastColorCode(color);
        
        var programmaticColor = $"rgba({contrastColorCode.Red},{contrastColorCode.Green},{contrastColorCode.Blue}, 0.12)";
        var textColor = contrastColorCode.ToWebColor();

        return "background-color: " + $"{(_viewModel?.BannerColor).ToWebColor() ?? ColorCode.Black.ToWebColor()}; color: {textColor}; --button-toggle-background: {programmaticColor}";
    }

    // This height is enforced to align it dynamically
    // The app icon must be min / max height in the import so they can't scale
    // Please keep them in the presenter.
    // See RunCommandHandlerGlobals
    private string AppIconStyle() => $"height: {_appIconSize}px; width: {_appIconSize}px; margin-right: 6px; flex-shrink: 0";
    
    // For mobile screens we dont add the spacing, since the user step is "underneath" pinned steps
    private string UserStepStyle() => SizeManager.IsMobile || !HasPinnedSteps
        ? string.Empty
        : "padding-left: 10px;";

    // For mobile screens we dont add the spacing, since the pinned step is "underneath" the user step.
    private string PinnedStepStyle() => SizeManager.IsMobile || !HasPinnedOpen
        ? string.Empty
        : "padding-right: 10px;";

    private string GetPinnedStepSizeClass()
    {
        // Desktop sizing applies only off mobile with the diagnostic panel closed, the same cases
        // in which PinnedStepContainerStyle does not stack the column full width.
        if (!SizeManager.IsMobile && !IsDiagnosticPanelOpen)
        {
            return "pinnedStepsSizeDesktop";
        }
        return "pinnedStepsSizeMobile";
    }
    
    /// <summary>
    /// Opens the row detail dialog for a grid row with backdrop click and Escape disabled. Unless
    /// the dialog was cancelled, it then refreshes the grid table in the current user step that has
    /// the same instance id.
    /// </summary>
    private async void TransitionedToGridAddRowDetailView(object? _, TransitionedToGridAddRowDetailViewEventArgs args)
    {
        var parameters = new DialogParameters
        {
            { "InstanceId", args.GridInstanceId },
            { "RowId", args.GridRowId }
        };

        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.Large,
            Position = DialogPosition.Center,
            FullWidth = true,
            BackdropClick = false,
            CloseOnEscapeKey = false
        };

        _currentControlDialog = await DialogService.ShowAsync<GridAddRowDetail>(string.Empty, parameters, options);

        var result = await _currentControlDialog.Result;
        if (_viewModel?.UserStepViewModel.TryGetValue(out var userStep) != true
            || result == null)
        {
            return;
        }

        var listItemVm = userStep.Rows
            .SelectMany(r => r.Controls)
            .Where(c => c is GridTableViewModel)
            .Cast<GridTableViewModel>()
            .FirstOrDefault(vm =>
                vm.InstanceId.Equals(args.GridInstanceId)
            );

        if (!result.Canceled)
        {
            listItemVm?.Refresh();
        }
    }

    /// <summary>
    /// Signature, annotation and list selection dialogs are only tracked in _currentControlDialog;
    /// their results are not awaited here.
    /// </summary>
    private async void TransitionedToSignatureView(object? _, TransitionedToSignatureViewEventArgs args)
    {
        var parameters = new DialogParameters
        {
            { "InstanceId", args.InstanceId }
        };

        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraExtraLarge,
            Position = DialogPosition.Center,
            FullWidth = true,
            BackdropClick = false,
            NoHeader = true
        };

        _currentControlDialog = await DialogService.ShowAsync<SignatureDialog>(string.Empty, parameters, options);
    }

    private async void TransitionedToAnnotationView(object? sender,
        IEither<TransitionedToCameraAnnotationViewEventArgs, TransitionedToGalleryFileAnnotationViewEventArgs> args)
    {
        var parameters = new DialogParameters();

        // The event carries either a camera capture, which always opens as a JPG annotation, or a
        // gallery file with its own extension. Both open the same AnnotationDialog but under
        // different instance parameter names.
        args.Switch(
            cam =>
            {
                parameters.Add("CameraInstanceId", cam.InstanceId);
                parameters.Add("ExtensionType", ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File.FileExtensionType.Jpg);
            },
            gallery =>
            {
                parameters.Add("GalleryInstanceId", gallery.InstanceId);
                parameters.Add("ExtensionType", gallery.FileExtensionType);
            });

        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraExtraLarge,
            Position = DialogPosition.Center,
            FullWidth = true,
            BackdropClick = false,
            NoHeader = true,
            CloseButton = false,
            CloseOnEscapeKey = true
        };

        _currentControlDialog = await DialogService.ShowAsync<AnnotationDialog>(string.Empty, parameters, options);
    }

    private async void TransitionedToListSelectionView(object? _, TransitionedToListSelectionViewEventArgs args)
    {
        var parameters = new DialogParameters
        {
            { "InstanceId", args.InstanceId }
        };

        var options = new DialogOptions
        {
            MaxWidth = MaxWidth.ExtraExtraLarge,
            Position = DialogPosition.Center,
            FullWidth = true,
            CloseButton = false
        };

        _currentControlDialog = await DialogService.ShowAsync<ListFullscreenDialog>(string.Empty, parameters, options);
    }

    /// <summary>
    /// Static toast body with a check icon, a title and a description, laid out by its CSS classes.
    /// </summary>
    private static RenderFragment BuildCustomToast(string title, string text) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toastContentContainer");

        // Icon container
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "toastIconContainerSuccess");
        builder.OpenComponent<IconComponent>(4);
        builder.AddAttribute(5, "Icon", "phosphor_check_circle_filled");
        builder.AddAttribute(6, "Size", 24);
        builder.AddAttribute(7, "IconColor", "currentColor");
        builder.CloseComponent();
        builder.CloseElement(); // Icon container

        // Text container
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "toastTextContainer");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "toastTitle");
        builder.AddContent(12, title);
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "toastDescription");
        builder.AddContent(15, text);
        builder.CloseElement();

        builder.CloseElement(); // Text container
        builder.CloseElement(); // Content container
    };

    private void OnDisplayCheckpoint(object? _, CheckpointInformationEventArgs args)
    {
        // Sets the snackbar position before adding the toast. The toast stays visible for 5000 ms,
        // with 200 ms show and hide transitions.
        Snackbar.Configuration.PositionClass = "mud-snackbar-location-bottom-center";
        Snackbar.Add(BuildCustomToast(args.Title, args.Text), Severity.Normal, config =>
        {
            config.VisibleStateDuration = 5000;
            config.HideTransitionDuration = 200;
            config.ShowTransitionDuration = 200;
            config.HideIcon = true;
            config.IconColor = MudBlazor.Color.Success;
        }, null);
    }

    #endregion

    private void DisposeCurrentViewModel()
    {
        // Mirrors OnInitialize by removing the same twelve view model handlers, so a replaced view
        // model can no longer call into this component. It then unenrols the view model through
        // its presenter base type. Does nothing when no view model exists.
        if (_viewModel == null)
        {
            return;
        }

        _viewModel.PropertyChanged -= OnPropertyChanged;
        _viewModel.TransitionedToSubworkflow -= OnTransitionedToSubWorkflow;
        _viewModel.TransitionedToSubTaskDialog -= OnTransitionedToSubTaskDialog;
        _viewModel.TransitionedToPreviousView -= OnTransitionedToPreviousView;
        _viewModel.TransitionedToHomeView -= TransitionedToHomeView;
        _viewModel.TransitionedToContentView -= TransitionToContentView;
        _viewModel.TransitionedToInboxView -= TransitionToInboxView;
        _viewModel.TransitionedToGridAddRowDetailView -= TransitionedToGridAddRowDetailView;
        _viewModel.TransitionedToListSelectionView -= TransitionedToListSelectionView;
        _viewModel.TransitionedToSignatureView -= TransitionedToSignatureView;
        _viewModel.TransitionedToAnnotationView -= TransitionedToAnnotationView;
        _viewModel.DisplayCheckpoint -= OnDisplayCheckpoint;
        ((ViewPresenterModel<IExecutionView, IExecutionViewPresenter>)_viewModel).Unenrol();
    }

    private async void ToggleDiagnosticPanel()
    {
        if (_viewModel == null)
        {
            return;
        }
        
        // After toggling, hides the body scrollbar when a pinned step is current and either the
        // screen is mobile or the diagnostic panel is now open. Otherwise it shows the scrollbar.
        _viewModel.ToggleDiagnosticPanel();

        var willScrollBarShow =
            _viewModel.CurrentPinnedStep.IsSome() && (SizeManager.IsMobile || _viewModel.DiagnosticPanelViewModel.IsSome());
        await ScrollLock.SetScrollbarVisibility(!willScrollBarShow, ScrollLockElement.Body);
    }

    /// <summary>
    /// Called from the JavaScript keyboard listener with batches of key codes. While busy, the
    /// whole batch is rejected with the configured warning sound or vibration; otherwise each code
    /// goes to the wedge scanner in order.
    /// </summary>
    [JSInvokable]
    public void OnKeyboardValue(string[] keyCodes)
    {
        if (IsBusy)
        {
            NotifyScanNotAccepted();
            return;
        }

        foreach (var keyCode in keyCodes)
        {
            OnKeyCodeValue(keyCode);
        }
    }

    private void NotifyScanNotAccepted()
    {
        var settings = ViewInjector.GetSettings();
        var soundService = ViewInjector.GetSoundService();
        
        // Sound and vibration each depend on their own setting, so either, both or neither may
        // happen.
        if (settings.ErrorSound)
        {
            soundService.PlaySound(Sound.Warning);
        }
        
        if (settings.ErrorVibrate)
        {
            soundService.Vibrate();
        }
    }

    
    private void OnKeyCodeValue(string keyCode)
    {
        // Each key code must be a one-character string, since Convert.ToChar(string) throws
        // otherwise. The scanner returns a value only once a scan is complete; that value goes to
        // the current user step and is dropped when no step is shown.
        var character = Convert.ToChar(keyCode);
        var result = _wedgeScanner?.ReceiveKeyEvent(character) ?? Actually.No<ScannedValue>();

        result.IfSome(value => _viewModel?.UserStepViewModel.IfSome(vm => vm.OnScanned(value)));
    }
    
    public async ValueTask DisposeAsync()
    {
        // Releases in this order: the resize subscription, the view model, the body scrollbar
        // (restored to visible), the dialog close hook, the JavaScript module and listener
        // instance, the key service connection, and last the .NET reference the JavaScript side
        // used to call back.
        if (_token is not null) SizeManager.Unsubscribe(_token.Value);
        DisposeCurrentViewModel();
        await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
        DialogService.OnDialogCloseRequested -= OnDialogClosed;
        if (_keyBoardListenerModule.TryGetValue(out var module))
        {
            await module.DisposeAsync();
            _keyBoardListenerModule = Actually.No<IJSObjectReference>();
        }

        if (_keyBoardListenerInstance != null)
        {
            await _keyBoardListenerInstance.InvokeVoidAsync("dispose");
            await _keyBoardListenerInstance.DisposeAsync();
            _keyBoardListenerInstance = null;
        }

        if (_connectionId.HasValue)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }

        _currentComponentReference?.Dispose();
        _currentComponentReference = null;
    }
}
