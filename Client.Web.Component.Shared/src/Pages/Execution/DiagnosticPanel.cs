/*
 * Renders a right-anchored diagnostic drawer from the DiagnosticPanelViewModel parameter, built by
 * hand on a RenderTreeBuilder. The drawer holds a step path, a Variables tab, a Trace Logs tab and
 * an optional FlowScript evaluator window. When a different view model arrives,
 * OnParametersSetAsync moves the PropertyChanged and ExportDataToClipboard subscriptions to it and
 * seeds the pinned set, trace selection and evaluator view model. Later notifications are
 * marshalled onto the renderer by OnPropertyChanged and refresh that same state. Variable sections
 * are reached through captured component references, so variable and pinned updates are flagged
 * and pushed in OnAfterRenderAsync, once those references exist. The first render also loads a JS
 * module for drag resizing, which DisposeAsync releases along with the event subscriptions.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Execution.Diagnostics;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using SortDirection = Client.Web.Component.Shared.Pages.Execution.Diagnostics.SortDirection;

namespace Client.Web.Component.Shared.Pages.Execution;

using ElbeRix.Framework.Util;

/// <summary>
/// Written as a plain ComponentBase with a hand-built render tree instead of Razor markup.
/// IAsyncDisposable lets DisposeAsync await the JS interop calls that tear down resizing.
/// </summary>
public class DiagnosticPanel : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// SVG inner markup strings passed to MudBlazor Icon parameters. Each is used once below: the
    /// evaluator toggle, continue, next step, clear logs, the success and error result icons, and
    /// the copy-log button.
    /// </summary>
    private const string EvaluatorIcon =
        "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M4,7v2c0,0.55-0.45,1-1,1H2v4h1c0.55,0,1,0.45,1,1v2c0,1.65,1.35,3,3,3h3v-2H7c-0.55,0-1-0.45-1-1v-2 c0-1.3-0.84-2.42-2-2.83v-0.34C5.16,11.42,6,10.3,6,9V7c0-0.55,0.45-1,1-1h3V4H7C5.35,4,4,5.35,4,7z\"/><path d=\"M21,10c-0.55,0-1-0.45-1-1V7c0-1.65-1.35-3-3-3h-3v2h3c0.55,0,1,0.45,1,1v2c0,1.3,0.84,2.42,2,2.830.34 c-1.16,0.41-2,1.52-2,2.83v2c0,0.55-0.45,1-1,1h-3v2h3c1.65,0,3-1.350-3v-2c0-0.55,0.45-1,1-1h1v-4H21z\"/></g></g>";

    private const string ContinueIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M8 5v14l11-7z\"/>";

    private const string NextStepIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 18l8.5-6L6 6v12zM16 6v12h2V6h-2z\"/>";

    private const string ClearIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";

    private const string SuccessIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";

    private const string ErrorIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z\"/>";

    private const string CopyIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>";

    /// <summary>
    /// Used only by ExportDataToClipboard, which every copy action funnels into.
    /// </summary>
    [Inject] private ClipboardScriptHelper Clipboard { get; set; }

    /// <summary>
    /// Shows the copy confirmation toast; ExportDataToClipboard also overwrites its shared
    /// PositionClass on each copy.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; }

    [Inject] private IDiagnosticIconHelper DiagnosticIconHelper { get; set; }
    /// <summary>
    /// Used on the first render to import Resizer.js.
    /// </summary>
    [Inject] private IJSRuntime Js { get; set; }
    /// <summary>
    /// Supplies the breakpoint controls in the header; while it holds no value, the continue and
    /// next-step buttons are not rendered.
    /// </summary>
    [Parameter] public IMaybe<DiagnosticViewModel> DiagnosticViewModel { get; set; } = Actually.No<DiagnosticViewModel>();
    /// <summary>
    /// Nullable as a parameter, but every render path and DisposeAsync dereference it with !, so it
    /// must be set before the first render.
    /// </summary>
    [Parameter] public DiagnosticPanelViewModel? ViewModel { get; set; }

    /// <summary>
    /// Assigned by the component reference capture in RenderVariablesTab, so it stays null until
    /// that section has rendered; all callers go through ?. for that reason.
    /// </summary>
    private DiagnosticVariableSection VariablePanel { get; set; } = null!;
    /// <summary>
    /// Captured only when the pinned section is rendered, which needs at least one pinned path, so
    /// it can stay null while nothing is pinned.
    /// </summary>
    private DiagnosticVariableSection PinnedPanel { get; set; } = null!;
    /// <summary>
    /// Set whenever fresh variables must reach VariablePanel. The push waits for OnAfterRenderAsync
    /// because the reference capture only fills VariablePanel after a render.
    /// </summary>
    private bool _shouldUpdateVariables;
    /// <summary>
    /// Drives the "Show hidden characters" switch and is passed as ShowEscapedText or
    /// ShowEscapedCharacters to both variable sections and the evaluator window.
    /// </summary>
    private bool _showEscapedCharacters;

    /// <summary>
    /// Paths of pinned variables. The field holds whatever set ViewModel.PinnedVariables returns,
    /// re-read on a new view model and on OnStart or Refresh. PinnedVariable edits it locally as
    /// well as calling the view model.
    /// </summary>
    private HashSet<VariablePath> _pinnedVariables = new();

    private IMaybe<IJSObjectReference> _resizeModule = Actually.No<IJSObjectReference>();
    /// <summary>
    /// JS object returned by getResizeObject on the first render; DisposeAsync calls its dispose
    /// function and resets this to no value.
    /// </summary>
    private IMaybe<IJSObjectReference> _resizeUnsubscriber = Actually.No<IJSObjectReference>();
    /// <summary>
    /// Rebuilt from ViewModel.ImmediatePresenter on a new view model and on OnStart or Refresh. It
    /// is null when there is no presenter, and it is handed to the evaluator window as is.
    /// </summary>
    private FlowScriptEvaluatorViewModel? _immediateViewModel = null;
    /// <summary>
    /// Last view model that was subscribed to. OnParametersSetAsync compares against it so that
    /// handlers are moved only when the instance changes, not on every parameter set.
    /// </summary>
    private DiagnosticPanelViewModel? _priorViewModel;
    /// <summary>
    /// Trace kinds currently active, mirrored from the view model's IsTracing flags. It is both the
    /// select's SelectedValues and the source of the select's summary text.
    /// </summary>
    private HashSet<Trace> _traceState = [];

    /// <summary>
    /// Root is an always-open mini MudDrawer anchored at the end. Its id "diagnosticPanel" is the
    /// ResizeId handed to the resize script in OnAfterRenderAsync.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDrawer>(0);
        builder.AddComponentParameter(1, "id", "diagnosticPanel");
        builder.AddComponentParameter(2, "Class", "diagnosticPanel");
        builder.AddComponentParameter(3, "Open", true);
        builder.AddComponentParameter(4, "Anchor", Anchor.End);
        builder.AddComponentParameter(5, "Elevation", 1);
        builder.AddComponentParameter(6, "Variant", DrawerVariant.Mini);
        builder.AddComponentParameter(7, "ClipMode", DrawerClipMode.Docked);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderDrawerContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Both the skeleton and the real content are always rendered inside this container; only the
    /// added " loading" class changes with IsLoading.
    /// </summary>
    private string GetSkeletonContainerClass()
        => "skeletonContainer" + (ViewModel!.IsLoading ? " loading" : "");

    /// <summary>
    /// Wrapping the skeleton in a region restarts sequence numbering inside it, so the inner 0–5
    /// never collide with the caller's numbers. Each caller only supplies one sequence value. Style
    /// is emitted only when given.
    /// </summary>
    private static void RenderSkeleton(RenderTreeBuilder builder, int sequence, SkeletonType type, string width,
        string height, string? style = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSkeleton>(0);
        builder.AddComponentParameter(1, "Animation", Animation.Pulse);
        builder.AddComponentParameter(2, "SkeletonType", type);
        builder.AddComponentParameter(3, "Width", width);
        builder.AddComponentParameter(4, "Height", height);
        if (style != null)
            builder.AddComponentParameter(5, "Style", style);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Lays out header, resize handle, step path, tabs and, when toggled on, the evaluator window.
    /// Fixed sequence numbers let Blazor diff each part across renders.
    /// </summary>
    private void RenderDrawerContent(RenderTreeBuilder builder)
    {
        var viewModel = ViewModel!;

        builder.OpenComponent<MudDrawerHeader>(0);
        builder.AddComponentParameter(1, "Style", "align-items: center");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderHeader);
        builder.CloseComponent();

        // The element ids here must match ElementId ("diagnosticPanelResize") in the
        // ResizeArguments sent to Resizer.js, or the drag handle is not found.
        builder.AddMarkupContent(3,
            "<div class=\"diagnosticResizeDraggable\" id=\"diagnosticPanelResize\"></div><div class=\"diagnosticResizeShadow\"></div>");

        // Skeleton placeholder and path content sit side by side; GetSkeletonContainerClass
        // decides which is shown via the loading class.
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", GetSkeletonContainerClass());

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "skeletonContainerSkeleton");
        builder.AddAttribute(8, "style", "padding-left: 16px");
        RenderSkeleton(builder, 9, SkeletonType.Text, "156px", "32px");
        builder.CloseElement(); // end skeleton

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "skeletonContainerContent");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "diagnosticPanelPath");
        builder.OpenComponent<MudText>(14);
        builder.AddComponentParameter(15, "title", viewModel.StepPath);
        builder.AddComponentParameter(16, "Class", GetPathClass());
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(text => text.AddContent(0, viewModel.StepPath)));
        builder.CloseComponent();

        // Paths of 193 or more characters get a Show more/Show less button. Shorter paths get no
        // toggle and keep whatever GetPathClass returns, which is the truncated class unless
        // _showFullPath was set earlier.
        if (viewModel.StepPath.Length >= 193)
        {
            builder.OpenComponent<MudButton>(18);
            builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleShow));
            builder.AddComponentParameter(20, "Variant", Variant.Text);
            builder.AddComponentParameter(21, "Color", Color.Primary);
            // Label follows _showFullPath. ToggleShow flips it, and the EventCallback re-renders
            // the component so both this label and GetPathClass change together.
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(button => button.AddContent(0,
                _showFullPath
                    ? viewModel.DiagnosticPanelStrings.ShowLess
                    : viewModel.DiagnosticPanelStrings.ShowMore)));
            builder.CloseComponent();
        }

        builder.CloseElement(); // end path
        builder.CloseElement(); // end content
        builder.CloseElement(); // end skeleton container

        // Tab switches report their index to TabIndexChanged, which re-queues variable pushes when
        // the Variables tab (index 0) becomes active.
        builder.OpenComponent<MudTabs>(23);
        builder.AddComponentParameter(24, "Class", "diagnosticPanelTabs");
        builder.AddComponentParameter(25, "Elevation", 0);
        builder.AddComponentParameter(26, "ActivePanelIndexChanged", EventCallback.Factory.Create<int>(this, TabIndexChanged));
        builder.AddComponentParameter(27, "Rounded", true);
        builder.AddComponentParameter(28, "ApplyEffectsToContainer", true);
        builder.AddComponentParameter(29, "MinimumTabWidth", "50%");
        builder.AddComponentParameter(30, "PanelClass", "diagnosticTabContent");
        builder.AddComponentParameter(31, "Style", "height: 100%; width: 100%; padding-left: 16px; padding-right: 16px");
        builder.AddAttribute(32, "ChildContent", (RenderFragment)RenderTabs);
        builder.CloseComponent();

        // The evaluator window exists in the tree only while open. Its script text survives
        // closing because it is kept in _evaluatorScript and passed back as Script on reopen.
        if (_isQueryWindowOpen)
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "queryWindow");
            builder.OpenComponent<FlowScriptEvaluatorWindow>(35);
            builder.AddComponentParameter(36, "ViewModel", _immediateViewModel);
            builder.AddComponentParameter(37, "OnScriptCopyClicked", EventCallback.Factory.Create<string>(this, OnExportText));
            builder.AddComponentParameter(38, "ShowEscapedCharacters", _showEscapedCharacters);
            builder.AddComponentParameter(39, "OnEvaluatorScriptChanged", EventCallback.Factory.Create<string>(this, OnEvaluatorScriptChanged));
            // OnEvaluatorScriptChanged stores every edit, so this parameter always reflects the
            // window's last reported script.
            builder.AddComponentParameter(40, "Script", _evaluatorScript);
            builder.AddComponentParameter(41, "OnQueryWindowClick", EventCallback.Factory.Create(this, OnQueryWindowClick));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Title plus header buttons. The evaluator toggle is always present; continue and next step
    /// appear only while the current diagnostic event reports a breakpoint.
    /// </summary>
    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "diagnosticPanelHeader");
        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Class", "textOverflowStyling");
        builder.AddComponentParameter(4, "Typo", Typo.h5);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Diagnostic panel")));
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "diagnosticPanelHeaderButtons");
        builder.OpenComponent<MudIconButton>(8);
        builder.AddComponentParameter(9, "Icon", EvaluatorIcon);
        builder.AddComponentParameter(10, "Variant", Variant.Filled);
        builder.AddComponentParameter(11, "title", "Toggle FlowScript evaluator");
        builder.AddComponentParameter(12, "Color", Color.Surface);
        builder.AddComponentParameter(13, "Size", Size.Medium);
        builder.AddComponentParameter(14, "Class", "flowscriptEvaluatorToggleButton");
        builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnQueryWindowClick));
        builder.CloseComponent();

        string breakPointName = default!;
        BreakPointType breakPointType = default;
        // All three conditions must hold: a DiagnosticViewModel value, a non-null Event, and
        // TryGetBreakPointName returning true. The two locals above only exist to satisfy its ref
        // parameters.
        if (DiagnosticViewModel.TryGetValue(out var diagnosticViewModel) && diagnosticViewModel.Event != null &&
            diagnosticViewModel.Event.TryGetBreakPointName(ref breakPointName, ref breakPointType))
        {
            builder.OpenComponent<MudIconButton>(16);
            // Continue and next step call MoveForward and MoveNext on the diagnostic view model
            // directly; this component keeps no state for them.
            builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, diagnosticViewModel.MoveForward));
            builder.AddComponentParameter(18, "title", ViewModel!.DiagnosticPanelStrings.Continue);
            builder.AddComponentParameter(19, "Icon", ContinueIcon);
            builder.AddComponentParameter(20, "Variant", Variant.Filled);
            builder.AddComponentParameter(21, "Color", Color.Surface);
            builder.AddComponentParameter(22, "Size", Size.Medium);
            builder.CloseComponent();

            builder.OpenComponent<MudIconButton>(23);
            builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, diagnosticViewModel.MoveNext));
            builder.AddComponentParameter(25, "Icon", NextStepIcon);
            builder.AddComponentParameter(26, "Variant", Variant.Filled);
            builder.AddComponentParameter(27, "Color", Color.Surface);
            builder.AddComponentParameter(28, "Size", Size.Medium);
            builder.AddComponentParameter(29, "title", ViewModel!.DiagnosticPanelStrings.GoToNextStep);
            builder.CloseComponent();
        }

        builder.CloseElement(); // end header buttons
        builder.CloseElement(); // end header
    }

    /// <summary>
    /// Order matters: Variables is panel index 0, which TabIndexChanged relies on; Trace Logs is
    /// index 1.
    /// </summary>
    private void RenderTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabPanel>(0);
        builder.AddComponentParameter(1, "Text", "Variables");
        builder.AddComponentParameter(2, "Style", "text-transform: none");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)RenderVariablesTab);
        builder.CloseComponent();

        builder.OpenComponent<MudTabPanel>(4);
        builder.AddComponentParameter(5, "Text", "Trace Logs");
        builder.AddComponentParameter(6, "Style", "text-transform: none");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderLogsTab);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the escaped-character switch, a loading skeleton and up to two
    /// DiagnosticVariableSection instances: an optional pinned one and the full variable list.
    /// </summary>
    private void RenderVariablesTab(RenderTreeBuilder builder)
    {
        var viewModel = ViewModel!;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "diagnosticTabPanelContainer");
        builder.OpenComponent<MudSwitch<bool>>(2);
        builder.AddComponentParameter(3, "Label", "Show hidden characters");
        builder.AddComponentParameter(4, "Value", _showEscapedCharacters);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnShowEscapedChanged));
        builder.AddComponentParameter(6, "Class", "diagnosticSwitch");
        builder.AddComponentParameter(7, "Color", Color.Primary);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", GetSkeletonContainerClass());

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "skeletonContainerSkeleton");
        RenderSkeleton(builder, 12, SkeletonType.Text, "256px", "48px", "margin-bottom: 4px");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "style", "display: flex; gap: 4px; margin-bottom: 8px; align-items: center;");
        RenderSkeleton(builder, 15, SkeletonType.Rectangle, "100%", "48px", "border-radius: 8px;");
        RenderSkeleton(builder, 16, SkeletonType.Rectangle, "40px", "40px", "border-radius: 4px;");
        RenderSkeleton(builder, 17, SkeletonType.Rectangle, "40px", "40px", "border-radius: 4px;");
        builder.CloseElement();
        RenderSkeleton(builder, 18, SkeletonType.Rectangle, "100%", "650px", "border-radius: 8px;");
        builder.CloseElement(); // end skeleton

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "skeletonContainerContent");

        // The pinned section is rendered only while at least one path is pinned. With none,
        // PinnedPanel is never captured and OnAfterRenderAsync's pinned push is skipped by the
        // null check.
        if (_pinnedVariables.Count != 0)
        {
            builder.OpenComponent<DiagnosticVariableSection>(21);
            builder.AddComponentParameter(22, "PinnedVariables", _pinnedVariables);
            builder.AddComponentParameter(23, "ViewModel", viewModel);
            builder.AddComponentParameter(24, "SectionHeader", "Pinned variables");
            builder.AddComponentParameter(25, "NoVariableMessage", "No variables are pinned");
            builder.AddComponentParameter(26, "DiagnosticPanelStrings", viewModel.DiagnosticPanelStrings);
            // Pinned entries cannot be expanded or controlled and show their full path. Both
            // sections share the same export and pin callbacks, so pinning from either one goes
            // through PinnedVariable.
            builder.AddComponentParameter(27, "AllowControl", false);
            builder.AddComponentParameter(28, "ShowVariablePath", true);
            builder.AddComponentParameter(29, "ShowEscapedText", _showEscapedCharacters);
            builder.AddComponentParameter(30, "OnExportAll", EventCallback.Factory.Create(this, ExportAll));
            builder.AddComponentParameter(31, "OnExportName", EventCallback.Factory.Create<DiagnosticVariable>(this, ExportName));
            builder.AddComponentParameter(32, "OnExportValue", EventCallback.Factory.Create<SimpleVariable>(this, ExportValue));
            builder.AddComponentParameter(33, "OnExportScript", EventCallback.Factory.Create<DiagnosticVariable>(this, ExportScript));
            builder.AddComponentParameter(34, "OnPinned", EventCallback.Factory.Create<(DiagnosticVariable, bool)>(this, PinnedVariable));
            // Reference capture runs after rendering, which is why variable data is pushed from
            // OnAfterRenderAsync rather than passed as a parameter.
            builder.AddComponentReferenceCapture(35, section => PinnedPanel = (DiagnosticVariableSection)section);
            builder.CloseComponent();
        }

        // The main section is always rendered; its variables arrive through UpdateVariables, not
        // through parameters.
        builder.OpenComponent<DiagnosticVariableSection>(36);
        builder.AddComponentParameter(37, "PinnedVariables", _pinnedVariables);
        builder.AddComponentParameter(38, "ViewModel", viewModel);
        builder.AddComponentParameter(39, "NoVariableMessage", viewModel.DiagnosticPanelStrings.NoVariablesFoundInApplication);
        builder.AddComponentParameter(40, "SectionHeader", "Variables");
        builder.AddComponentParameter(41, "DiagnosticPanelStrings", viewModel.DiagnosticPanelStrings);
        builder.AddComponentParameter(42, "OnExportAll", EventCallback.Factory.Create(this, ExportAll));
        builder.AddComponentParameter(43, "ShowEscapedText", _showEscapedCharacters);
        builder.AddComponentParameter(44, "OnExportName", EventCallback.Factory.Create<DiagnosticVariable>(this, ExportName));
        builder.AddComponentParameter(45, "OnExportValue", EventCallback.Factory.Create<SimpleVariable>(this, ExportValue));
        builder.AddComponentParameter(46, "OnExportScript", EventCallback.Factory.Create<DiagnosticVariable>(this, ExportScript));
        builder.AddComponentParameter(47, "OnPinned", EventCallback.Factory.Create<(DiagnosticVariable, bool)>(this, PinnedVariable));
        builder.AddComponentReferenceCapture(48, section => VariablePanel = (DiagnosticVariableSection)section);
        builder.CloseComponent();

        builder.CloseElement(); // end content
        builder.CloseElement(); // end skeleton container
    }

    /// <summary>
    /// Renders a trace-kind selector, an optional clear button and a log table whose Time header
    /// toggles sort order. Rows come from GetLogsRows on every render.
    /// </summary>
    private void RenderLogsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", GetSkeletonContainerClass());

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "skeletonContainerSkeleton");
        RenderSkeleton(builder, 4, SkeletonType.Rectangle, "100%", "56px", "margin-bottom: 10px; margin-top: 10px;");
        RenderSkeleton(builder, 5, SkeletonType.Rectangle, "100%", "650px", "border-radius: 8px;");
        builder.CloseElement(); // end skeleton

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "skeletonContainerContent");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "diagnosticLogTraceToolbar");
        // Multi-select bound to _traceState. Selection changes go to OnTraceChanged, which asks
        // the view model to switch logging; _traceState itself only changes when the view model
        // raises its toggle notifications.
        builder.OpenComponent<MudSelect<Trace>>(10);
        builder.AddComponentParameter(11, "Variant", Variant.Outlined);
        builder.AddComponentParameter(12, "MultiSelection", true);
        builder.AddComponentParameter(13, "SelectAll", true);
        builder.AddComponentParameter(14, "SelectedValues", SelectedTraces);
        builder.AddComponentParameter(15, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<Trace>>(this, OnTraceChanged));
        builder.AddComponentParameter(16, "Class", "diagnosticLogTraceList");
        builder.AddComponentParameter(17, "Typo", Typo.body2);
        builder.AddComponentParameter(18, "Dense", true);
        // The select shows computed summary text instead of the default list of chosen items; see
        // GetTextForTrace.
        builder.AddComponentParameter(19, "Text", GetTextForTrace());
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(items =>
        {
            RenderTraceItem(items, 0, Trace.TraceStep, "Trace steps");
            RenderTraceItem(items, 1, Trace.TraceHttp, "Trace HTTP");
            RenderTraceItem(items, 2, Trace.TraceUser, "Trace user");
        }));
        builder.CloseComponent();

        // The clear button is shown only when Logs is non-null and has at least one entry.
        if (ViewModel?.Logs?.Any() == true)
        {
            builder.OpenComponent<MudButton>(21);
            builder.AddComponentParameter(22, "Size", Size.Small);
            builder.AddComponentParameter(23, "StartIcon", ClearIcon);
            builder.AddComponentParameter(24, "Variant", Variant.Text);
            builder.AddComponentParameter(25, "Color", Color.Default);
            builder.AddComponentParameter(26, "Style", "text-transform: none; margin-left: auto");
            builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearLogs));
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Clear logs")));
            builder.CloseComponent();
        }

        builder.CloseElement(); // end toolbar

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "diagnosticLogTable");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "diagnosticLogTableHeader");

        // Only Time is interactive. Its end icon comes from _logSort.Icon(), and clicks go to
        // ChangeLogSort.
        builder.OpenComponent<MudButton>(33);
        builder.AddComponentParameter(34, "Class", "timeCell");
        builder.AddComponentParameter(35, "Variant", Variant.Text);
        builder.AddComponentParameter(36, "EndIcon", _logSort.Icon());
        builder.AddComponentParameter(37, "IconSize", (Size?)Size.Small);
        builder.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeLogSort));
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Time")));
        builder.CloseComponent();

        // The remaining header cells are disabled text buttons, so they match the Time button's
        // look without reacting to clicks. The Result cell gets no extra class.
        RenderHeaderCell(builder, 40, "typeCell", "Type");
        RenderHeaderCell(builder, 41, "sourceCell", "Source");
        RenderHeaderCell(builder, 42, null, "Result");

        builder.CloseElement(); // end table header

        builder.OpenComponent<MudExpansionPanels>(43);
        builder.AddComponentParameter(44, "MultiExpansion", true);
        builder.AddComponentParameter(45, "Outlined", false);
        builder.AddComponentParameter(46, "Elevation", 0);
        builder.AddAttribute(47, "ChildContent", (RenderFragment)RenderLogRows);
        builder.CloseComponent();

        builder.CloseElement(); // end table
        builder.CloseElement(); // end content
        builder.CloseElement(); // end skeleton container
    }

    /// <summary>
    /// The region isolates the item's internal sequence numbers, so the three calls only differ by
    /// the outer sequence 0, 1 and 2.
    /// </summary>
    private static void RenderTraceItem(RenderTreeBuilder builder, int sequence, Trace trace, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelectItem<Trace>>(0);
        builder.AddComponentParameter(1, "Value", trace);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(item => item.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The region isolates the inner sequence numbers; the Class parameter is skipped when cssClass
    /// is null, as for the Result column.
    /// </summary>
    private static void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string? cssClass, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudButton>(0);
        if (cssClass != null)
            builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddComponentParameter(2, "Variant", Variant.Text);
        builder.AddComponentParameter(3, "Disabled", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(button => button.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each log becomes one expansion panel. The same sequence numbers repeat inside the loop, so
    /// Blazor matches rows by position between renders.
    /// </summary>
    private void RenderLogRows(RenderTreeBuilder builder)
    {
        foreach (var row in GetLogsRows())
        {
            builder.OpenComponent<MudExpansionPanel>(0);
            // Logs without sections get no expand icon and a disabled panel, so an empty body can
            // never be opened.
            builder.AddComponentParameter(1, "HideIcon", !row.Log.Sections.Any());
            builder.AddComponentParameter(2, "Disabled", !row.Log.Sections.Any());
            builder.AddAttribute(3, "TitleContent", (RenderFragment)(title => RenderLogTitle(title, row)));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => RenderLogContent(content, row)));
            builder.CloseComponent();
        }

        // The placeholder appears when Logs is null or empty; GetLogsRows yields no rows in
        // exactly those cases, so the message never shows alongside rows.
        if (ViewModel?.Logs?.Any() != true)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "diagnosticLogTableNoLogs");
            builder.OpenComponent<MudText>(7);
            builder.AddComponentParameter(8, "Style", "white-space: normal;");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, "No logs are present")));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// One table row: time, type, source and result. Its CSS classes match the header cells so the
    /// columns line up.
    /// </summary>
    private static void RenderLogTitle(RenderTreeBuilder builder, DiagnosticRenderingLog row)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "diagnosticLogTableRow");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "timeCell");
        // 24-hour clock with seconds; for example 14:05:09. The date part is not shown.
        builder.AddContent(4, row.Log.Time.ToString("HH:mm:ss"));
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "typeCell");
        // Http is displayed as "HTTP"; every other log type falls back to its enum name.
        builder.AddContent(7, row.Log.Type == DiagnosticLogType.Http ? "HTTP" : row.Log.Type.ToString());
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "sourceCell");
        builder.AddContent(10, row.Log.Source);
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "resultCell");
        // Only Success and Error get an icon; any other result type shows the result text alone.
        if (row.Log.ResultType == DiagnosticResult.Success)
        {
            builder.OpenComponent<MudIcon>(13);
            builder.AddComponentParameter(14, "Class", "resultCellIcon");
            builder.AddComponentParameter(15, "Icon", SuccessIcon);
            builder.AddComponentParameter(16, "Size", Size.Small);
            builder.AddComponentParameter(17, "Color", Color.Success);
            builder.CloseComponent();
        }
        else if (row.Log.ResultType == DiagnosticResult.Error)
        {
            builder.OpenComponent<MudIcon>(18);
            builder.AddComponentParameter(19, "Class", "resultCellIcon");
            builder.AddComponentParameter(20, "Icon", ErrorIcon);
            builder.AddComponentParameter(21, "Size", Size.Small);
            builder.AddComponentParameter(22, "Color", Color.Error);
            builder.CloseComponent();
        }

        builder.OpenElement(23, "div");
        builder.AddContent(24, row.Log.Result);
        builder.CloseElement();
        builder.CloseElement(); // end result cell

        builder.CloseElement(); // end row
    }

    /// <summary>
    /// Expanded body: a copy button, then one block per section. Step and User sections show
    /// content only; every other type also shows the section header above its content.
    /// </summary>
    private void RenderLogContent(RenderTreeBuilder builder, DiagnosticRenderingLog row)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "diagnosticLogTableRowContentToolbar");
        builder.OpenComponent<MudIconButton>(2);
        builder.AddComponentParameter(3, "title", "Copy Log");
        builder.AddComponentParameter(4, "Class", "diagnosticIconButton");
        builder.AddComponentParameter(5, "Icon", CopyIcon);
        builder.AddComponentParameter(6, "Size", Size.Small);
        // row.Copy calls ExportLog with this row's log, which hands it to ViewModel.CopyLog; the
        // result comes back through ExportDataToClipboard.
        builder.AddComponentParameter(7, "onclick",
            EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler(row.Copy)));
        builder.CloseComponent();
        builder.CloseElement();

        foreach (var part in row.Log.Sections)
        {
            if (row.Log.Type is DiagnosticLogType.Step or DiagnosticLogType.User)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "diagnosticLogSection");
                builder.AddContent(10, part.Content);
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<MudText>(11);
                builder.AddComponentParameter(12, "Typo", Typo.h6);
                builder.AddAttribute(13, "ChildContent", (RenderFragment)(text => text.AddContent(0, part.Header)));
                builder.CloseComponent();

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "diagnosticLogSection");
                builder.AddContent(16, part.Content);
                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Runs on every parameter set, but only does work when a non-null ViewModel differs by
    /// reference from the last one. In that case it moves the event handlers and reseeds the state
    /// derived from it.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        if (ViewModel != null && ViewModel != _priorViewModel)
        {
            // Detach from the old instance before attaching to the new one, so a replaced view
            // model can no longer drive this component's state or clipboard.
            if (_priorViewModel != null)
            {
                _priorViewModel.PropertyChanged -= OnPropertyChanged;
                _priorViewModel.ExportDataToClipboard -= OnExportDataToClipboard;
            }

            ViewModel.PropertyChanged += OnPropertyChanged;
            ViewModel.ExportDataToClipboard += OnExportDataToClipboard;
            _pinnedVariables = ViewModel.PinnedVariables;
            _priorViewModel = ViewModel;
            // Seeds the trace set from the view model's flags; each kind is included when its flag
            // is not false. For example, Http true, Step false and User true gives {TraceHttp,
            // TraceUser}.
            _traceState =
            [
                .. ViewModel.IsTracingHttp != false ? new[] { Trace.TraceHttp } : new Trace[] { },
                .. ViewModel.IsTracingStep != false ? new[] { Trace.TraceStep } : new Trace[] { },
                .. ViewModel.IsTracingUser != false ? new[] { Trace.TraceUser } : new Trace[] { }
            ];

            // If the new view model has no ImmediatePresenter, the previous evaluator view model
            // is kept here. UpdateDiagnosticState, by contrast, sets it to null in that case.
            if (ViewModel.ImmediatePresenter != null)
            {
                _immediateViewModel = new FlowScriptEvaluatorViewModel(ViewModel.ImmediatePresenter);
            }

            // Variables cannot be pushed yet because VariablePanel may not exist;
            // OnAfterRenderAsync does it after the coming render.
            _shouldUpdateVariables = true;
        }

        return base.OnParametersSetAsync();
    }

    /// <summary>
    /// Starts true so the first render after capture fills the pinned section. PinnedVariable,
    /// TabIndexChanged and OnStart/Refresh set it again.
    /// </summary>
    private bool _shouldUpdatePinned = true;

    /// <summary>
    /// On the first render this loads the resize script. On every render it then delivers any
    /// queued variable or pinned-variable updates to the captured sections and clears the matching
    /// flag.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // ImportModule returns a maybe; if the import yields nothing, resizing is simply not
            // set up and DisposeAsync has nothing to release.
            if ((await Js.ImportModule("./_content/Client.Web.Component.Shared/Resizer.js"))
                .TryGetValue(out var m))
            {
                // Positional ResizeArguments: drag handle id, drawer id, root id, width CSS
                // variable, shadow CSS variable, then default width 750, minimum 400 and maximum
                // 80%.
                var unsubscriber = await m.InvokeAsync<IJSObjectReference>("getResizeObject",
                    new ResizeArguments("diagnosticPanelResize", "diagnosticPanel", "webClientBody",
                        "--diagnostic-drawer-width", "--resize-shadow",
                        "750", "400", "80%"));
                _resizeUnsubscriber = unsubscriber.ToSome();
            }
        }

        // Clearing the flag after one push means later renders do not resend the same variables
        // until something sets it again.
        if (_shouldUpdateVariables)
        {
            VariablePanel?.UpdateVariables(ViewModel!.Variables);
            _shouldUpdateVariables = false;
        }

        if (_shouldUpdatePinned)
        {
            // PinnedRootVariables is re-evaluated here, so the pinned list reflects the current
            // ViewModel.Variables at the time of the push.
            PinnedPanel?.UpdateVariables(PinnedRootVariables);
            _shouldUpdatePinned = false;
        }
    }

    /// <summary>
    /// View model events can arrive outside the renderer's context, so the work is queued through
    /// InvokeAsync. The returned task is handed to CatchAndLog instead of being awaited, so this
    /// handler returns at once.
    /// </summary>
    private void OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        InvokeAsync(() => { UpdateDiagnosticState(e); }).CatchAndLog();
    }

    /// <summary>
    /// Reacts to view-model notifications by property name. Several names can be handled, but each
    /// call handles just one, and StateHasChanged always runs at the end, even for names not
    /// listed.
    /// </summary>
    private void UpdateDiagnosticState(System.ComponentModel.PropertyChangedEventArgs e)
    {
        // OnStart and Refresh reload the pinned set and evaluator view model. VariablePanel
        // already exists by then, so its variables are pushed directly, while the pinned section
        // waits for the flag because it may only appear after this render.
        if (e.PropertyName is nameof(DiagnosticPanelViewModel.OnStart) or nameof(DiagnosticPanelViewModel.Refresh))
        {
            _pinnedVariables = ViewModel!.PinnedVariables;
            _immediateViewModel = ViewModel.ImmediatePresenter != null
                ? new FlowScriptEvaluatorViewModel(ViewModel.ImmediatePresenter)
                : null;
            VariablePanel?.UpdateVariables(ViewModel.Variables);
            _shouldUpdatePinned = true;
        }

        // The three toggle notifications keep _traceState in step with the view model; this is the
        // only place user trace changes land in the set.
        if (e.PropertyName is nameof(DiagnosticPanelViewModel.OnTraceHttpToggle))
        {
            if (ViewModel!.IsTracingHttp)
                _traceState.Add(Trace.TraceHttp);
            else
                _traceState.Remove(Trace.TraceHttp);
        }

        if (e.PropertyName is nameof(DiagnosticPanelViewModel.OnTraceStepToggle))
        {
            if (ViewModel!.IsTracingStep)
                _traceState.Add(Trace.TraceStep);
            else
                _traceState.Remove(Trace.TraceStep);
        }

        if (e.PropertyName is nameof(DiagnosticPanelViewModel.OnTraceUserToggle))
        {
            if (ViewModel!.IsTracingUser)
                _traceState.Add(Trace.TraceUser);
            else
                _traceState.Remove(Trace.TraceUser);
        }

        StateHasChanged();
    }

    /// <summary>
    /// Wraps each log with ExportLog so a row can copy itself, then orders by time per _logSort. A
    /// null ViewModel or Logs yields an empty sequence. Any direction other than ASC or DESC keeps
    /// the view model's order.
    /// </summary>
    private IEnumerable<DiagnosticRenderingLog> GetLogsRows()
    {
        var logsMaybe = ViewModel?.Logs?.Select(x => new DiagnosticRenderingLog(x, ExportLog)) ??
                        Array.Empty<DiagnosticRenderingLog>();
        var logs = _logSort switch
        {
            SortDirection.ASC => logsMaybe.OrderBy(x => x.Log.Time),
            SortDirection.DESC => logsMaybe.OrderByDescending(x => x.Log.Time),
            _ => logsMaybe
        };
        return logs;
    }

    /// <summary>
    /// No-op when ViewModel is null; otherwise the view model decides what gets copied and raises
    /// ExportDataToClipboard.
    /// </summary>
    private void ExportLog(DiagnosticLog log) => ViewModel?.CopyLog(log);

    /// <summary>
    /// Starts ascending; only ChangeLogSort changes it.
    /// </summary>
    private SortDirection _logSort = SortDirection.ASC;

    /// <summary>
    /// Evaluator copies skip the view model and go straight through the same clipboard and toast
    /// path as view-model exports.
    /// </summary>
    private void OnExportText(string s)
    {
        OnExportDataToClipboard(this, new ExportDataToClipboardEventArgs(s));
    }

    /// <summary>
    /// Toast body with a check icon and the message text; it is static because it needs nothing
    /// from the component.
    /// </summary>
    private static RenderFragment BuildCustomToast(string message) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toastContentContainer");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "toastIconContainerSuccess");
        builder.OpenComponent<IconComponent>(4);
        builder.AddAttribute(5, "Icon", "phosphor_check_circle_filled");
        builder.AddAttribute(6, "Size", 24);
        builder.AddAttribute(7, "IconColor", "currentColor");
        builder.CloseComponent();
        builder.CloseElement(); // end icon container

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "toastTextContainer");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "toastMessage");
        builder.AddContent(12, message);
        builder.CloseElement(); // end message
        builder.CloseElement(); // end text container

        builder.CloseElement(); // end outer div
    };

    /// <summary>
    /// Event handlers must return void, hence async void. The work is moved onto the renderer's
    /// context with InvokeAsync, and that task is awaited inside this handler.
    /// </summary>
    private async void OnExportDataToClipboard(object? _, ExportDataToClipboardEventArgs e)
    {
        await InvokeAsync(async () => await ExportDataToClipboard(e));
    }
    
    /// <summary>
    /// Copies first, then shows the toast, so the confirmation only appears after CopyToClipboard
    /// completes. If copying throws, no toast is shown.
    /// </summary>
    private async Task ExportDataToClipboard(ExportDataToClipboardEventArgs e)
    {
        await Clipboard.CopyToClipboard(e.ExportedData);

        // This sets the position on the shared Snackbar configuration, not only for this toast, so
        // other toasts from the same service are affected too.
        Snackbar.Configuration.PositionClass = "mud-snackbar-location-bottom-center";

        Snackbar.Add(BuildCustomToast(ViewModel.DiagnosticPanelStrings.SuccessfullyCopiedToClipboard),
                        Severity.Normal,
            config => 
            {
                // Durations are in milliseconds: the toast stays visible for one second, with 200
                // ms show and hide transitions.
                config.VisibleStateDuration = 1000;
                config.HideTransitionDuration = 200;
                config.ShowTransitionDuration = 200;
                config.SnackbarVariant = Variant.Filled;
                config.DuplicatesBehavior = SnackbarDuplicatesBehavior.GlobalDefault;
                config.ShowCloseIcon = true;
                config.HideIcon = true;
            },
            key: null);
    }

    /// <summary>
    /// False by default, so long paths start truncated.
    /// </summary>
    private bool _showFullPath;

    public void ToggleShow()
    {
        _showFullPath = !_showFullPath;
    }

    /// <summary>
    /// The truncating class applies whenever the full path is not requested, including short paths
    /// that never get a toggle button.
    /// </summary>
    private string GetPathClass()
    {
        if (!_showFullPath) return "diagnosticPanelPathTruncated";
        return string.Empty;
    }


    /// <summary>
    /// These export handlers forward the section's request to the view model, whose copy result
    /// comes back through ExportDataToClipboard.
    /// </summary>
    private void ExportAll()
    {
        ViewModel!.ExportAllValues();
    }

    private void ExportName(DiagnosticVariable variable)
    {
        ViewModel!.CopyName(variable);
    }

    private void ExportValue(SimpleVariable variable)
    {
        ViewModel!.CopyValue(variable);
    }

    private void ExportScript(DiagnosticVariable variable)
    {
        ViewModel!.CopyFlowScript(variable);
    }

    /// <summary>
    /// Tears down in order: the resize listener through its JS dispose, then the module, then the
    /// view-model subscriptions. Each JS handle is reset to no value after release.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_resizeUnsubscriber.TryGetValue(out var unsubscriber))
        {
            await unsubscriber.InvokeVoidAsync("dispose");
            _resizeUnsubscriber = Actually.No<IJSObjectReference>();
        }

        if (_resizeModule.TryGetValue(out var module))
        {
            await module.DisposeAsync();
            _resizeModule = Actually.No<IJSObjectReference>();
        }

        // Detaches from the current ViewModel, which after OnParametersSetAsync is also
        // _priorViewModel. This requires ViewModel to be non-null at disposal.
        ViewModel!.PropertyChanged -= OnPropertyChanged;
        ViewModel.ExportDataToClipboard -= OnExportDataToClipboard;
    }

    /// <summary>
    /// Avoids building the bench dictionary when nothing is pinned and returns an empty sequence
    /// instead.
    /// </summary>
    private IEnumerable<DiagnosticVariable> PinnedRootVariables
    {
        get
        {
            if (_pinnedVariables.Count != 0)
                return GetPinnedVariables();
            return [];
        }
    }

    /// <summary>
    /// Exposes the live set rather than a copy, so the select sees later changes on its next
    /// render.
    /// </summary>
    private IEnumerable<Trace> SelectedTraces => _traceState;
    
    /// <summary>
    /// Lazy iterator: the bench dictionary is built when enumeration starts. Each pinned path
    /// resolves to the matching bench variable, or to a PinnedNonExistingVariable named after the
    /// path, so a pin whose variable is gone still shows. Output follows the set's enumeration
    /// order.
    /// </summary>
    private IEnumerable<DiagnosticVariable> GetPinnedVariables()
    {
        // Keyed by VariablePath; ToDictionary throws if two bench variables share a path.
        var bench = DiagnosticVariableHelper.GetBenchVariables(ViewModel!.Variables)
            .ToDictionary(x => x.VariablePath, x => x);

        foreach (var pinnedVariable in _pinnedVariables)
        {
            DiagnosticVariable? variableFound = null;
            if (!bench.TryGetValue(pinnedVariable, out variableFound))
                variableFound = new PinnedNonExistingVariable(pinnedVariable, pinnedVariable.Name);
            yield return variableFound;
        }
    }

    /// <summary>
    /// IsPinned is the variable's current state, so true means unpin and false means pin. The view
    /// model and the local set are updated together, and the pinned section is refreshed after the
    /// next render.
    /// </summary>
    private void PinnedVariable((DiagnosticVariable Variable, bool IsPinned) input)
    {
        if (input.IsPinned)
        {
            ViewModel!.UnpinVariable(input.Variable.VariablePath);
            _pinnedVariables.Remove(input.Variable.VariablePath);
        }
        else
        {
            ViewModel!.PinVariable(input.Variable.VariablePath);
            _pinnedVariables.Add(input.Variable.VariablePath);
        }

        _shouldUpdatePinned = true;
    }

    /// <summary>
    /// Index 0 is the Variables tab. Returning to it queues both variable pushes for the next
    /// OnAfterRenderAsync.
    /// </summary>
    private void TabIndexChanged(int index)
    {
        if (index == 0)
        {
            _shouldUpdateVariables = true;
            _shouldUpdatePinned = true;
        }
    }

    /// <summary>
    /// The field covers future renders, while the direct calls update the sections already on
    /// screen without waiting for new parameters.
    /// </summary>
    private void OnShowEscapedChanged(bool showHidden)
    {
        _showEscapedCharacters = showHidden;
        VariablePanel?.UpdateEscapedText(showHidden);
        PinnedPanel?.UpdateEscapedText(showHidden);
    }

    /// <summary>
    /// Compares the new selection with _traceState and calls a setter only for kinds that changed.
    /// For example, selection {Http, Step} against state {Http} calls only SetStepLogging(true). A
    /// null selection is ignored.
    /// </summary>
    private void OnTraceChanged(IEnumerable<Trace>? changes)
    {
        if (changes == null) return;

        var traces = changes.ToList();
        var traceHttp = traces.Contains(Trace.TraceHttp);
        if (traceHttp != _traceState.Contains(Trace.TraceHttp))
            ViewModel?.SetHttpLogging(traceHttp);
        var traceStep = traces.Contains(Trace.TraceStep);
        if (traceStep != _traceState.Contains(Trace.TraceStep))
            ViewModel?.SetStepLogging(traceStep);
        var traceUser = traces.Contains(Trace.TraceUser);
        if (traceUser != _traceState.Contains(Trace.TraceUser))
            ViewModel?.SetUserLogging(traceUser);
    }

    /// <summary>
    /// Each forwards one flag to its view-model setter; like OnTraceChanged, they leave _traceState
    /// to the toggle notifications.
    /// </summary>
    private void TraceStepChanged(bool shouldTrace)
    {
        ViewModel?.SetStepLogging(shouldTrace);
    }
    private void TraceUserChanged(bool shouldTrace)
    {
        ViewModel?.SetUserLogging(shouldTrace);
    }
    private void TraceHttpChanged(bool shouldTrace)
    {
        ViewModel?.SetHttpLogging(shouldTrace);
    }
    /// <summary>
    /// Rows are rebuilt from ViewModel.Logs on every render, so clearing the view model's logs is
    /// all that is needed here.
    /// </summary>
    private void ClearLogs()
    {
        ViewModel?.ClearLogs();
    }

    /// <summary>
    /// The next direction is whatever Prev returns for the current one. Rendering then re-sorts
    /// rows in GetLogsRows and updates the header icon.
    /// </summary>
    private void ChangeLogSort()
    {
        _logSort = _logSort.Prev();
        StateHasChanged();
    }

    /// <summary>
    /// Any value other than Http or Step, TraceNone included, maps to "Trace user".
    /// </summary>
    private static string ToText(Trace trace)
        => trace switch
        {
            Trace.TraceHttp => "Trace HTTP",
            Trace.TraceStep => "Trace step",
            _ => "Trace user"
        };
    
    /// <summary>
    /// With none selected it shows a prompt, and with all three kinds selected "Tracing all".
    /// Otherwise it joins labels in set order; for example {TraceHttp, TraceUser} gives "Trace
    /// HTTP, Trace user".
    /// </summary>
    private string GetTextForTrace()
    {
        if (_traceState.Count == 0)
            return "Select to trace";
        if (_traceState.Count == 3)
            return "Tracing all";
        return string.Join(", ", _traceState.Select(ToText));
    }

    private enum Trace
    {
        TraceNone = 0,
        TraceHttp = 1,
        TraceStep = 2,
        TraceUser = 3
    }

    /// <summary>
    /// Pairs a log with its export action so Copy can be bound as a parameterless click handler for
    /// that row.
    /// </summary>
    private readonly record struct DiagnosticRenderingLog(DiagnosticLog Log, Action<DiagnosticLog> ExportAction)
    {
        public DiagnosticLog Log { get; init; } = Log;
        public Action<DiagnosticLog> ExportAction { get; init; } = ExportAction;

        public void Copy()
        {
            ExportAction(Log);
        }
    }

    /// <summary>
    /// Sent to getResizeObject as one object; the field order must match the positional arguments
    /// built in OnAfterRenderAsync.
    /// </summary>
    private record ResizeArguments(string ElementId, string ResizeId, string RootId, string WidthVariable,
        string ResizeVariable, string DefaultWidth, string MinWidth, string MaxWidth);

    /// <summary>
    /// Holds the evaluator script between openings of the window; it starts empty.
    /// </summary>
    private string _evaluatorScript = "";

    private void OnEvaluatorScriptChanged(string script)
    {
        _evaluatorScript = script;
    }

    private bool _isQueryWindowOpen;

    /// <summary>
    /// Both the header toggle button and the evaluator window's own OnQueryWindowClick call this,
    /// so the window can also close itself.
    /// </summary>
    private void OnQueryWindowClick()
    {
        _isQueryWindowOpen = !_isQueryWindowOpen;
    }
}
