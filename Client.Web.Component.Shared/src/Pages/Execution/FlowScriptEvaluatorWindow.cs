/*
 * Renders a FlowScript evaluation panel with a script editor, a result area that truncates long
 * output, copy and clear buttons, an Evaluate button and a block of skeleton placeholders that
 * sits alongside the content. The parent owns the script text: edits are only forwarded through
 * OnEvaluatorScriptChanged, and an evaluation sends the current Script parameter to the view
 * model. Results arrive as PropertyChanged events from the view model. These are moved onto the
 * renderer, clear the spinner and collapse the text back to its limited form. Nothing updates
 * until OnParametersSetAsync has seen a view model, because that is where the subscription and the
 * OnInitialized call happen.
 */
using MudBlazor;
namespace Client.Web.Component.Shared.Pages.Execution;

using System.ComponentModel;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Pages.Execution.Diagnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ElbeRix.Flow.Client.Presenter.Execution.Scripting;
using ElbeRix.Framework.Util;

public class FlowScriptEvaluatorWindow : ComponentBase, IDisposable
{
    /// <summary>
    /// The view model instance this component is currently subscribed to, so a replacement instance
    /// can be detected and the old one unsubscribed.
    /// </summary>
    private FlowScriptEvaluatorViewModel? _priorViewModel;
    /// <summary>
    /// Result text longer than this many characters is cut to this length unless the full text is
    /// requested, and longer results also get the Show more or Show less button.
    /// </summary>
    private const int MaximumCharacterLimit = 25000;
    /// <summary>
    /// Set when Evaluate is clicked and cleared only when the view model reports a Result change,
    /// so the spinner covers the gap between the two.
    /// </summary>
    private bool _loadingResult;
    /// <summary>
    /// Reset to false on every new Result, so each fresh result starts out truncated.
    /// </summary>
    private bool _showFullText;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The property pattern fails on a null ViewModel, so a missing view model gets the loading
        // class just like a busy one; only a non-null view model with IsBusy false yields an empty
        // modifier.
        builder.AddAttribute(1, "class", $"skeletonContainer {(ViewModel is { IsBusy: false } ? "" : "loading")}");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flowscriptEvaluatorHeader");
        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Typo", Typo.h6);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(7, "\r\n            FlowScript evaluator\r\n        ");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(8, "\r\n        ");
        builder.OpenComponent<MudIconButton>(9);
        builder.AddComponentParameter(10, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>");
        // The header button does nothing locally and only raises OnQueryWindowClick, leaving it to
        // the parent to open or close anything.
        builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ToggleQueryWindow)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\r\n    ");
        // Three rectangular skeleton placeholders mirror the layout of the content block that
        // follows: two full-height areas and a button-sized strip at the end.
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "skeletonContainerSkeleton");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "flowscriptEvaluatorContainer");
        builder.OpenComponent<MudSkeleton>(17);
        builder.AddComponentParameter(18, "SkeletonType", SkeletonType.Rectangle);
        builder.AddComponentParameter(19, "Style", "height: 100%");
        builder.CloseComponent();
        builder.AddMarkupContent(20, "\r\n            ");
        builder.OpenComponent<MudSkeleton>(21);
        builder.AddComponentParameter(22, "SkeletonType", SkeletonType.Rectangle);
        builder.AddComponentParameter(23, "Style", "height: 100%");
        builder.CloseComponent();
        builder.AddMarkupContent(24, "\r\n            ");
        builder.OpenComponent<MudSkeleton>(25);
        builder.AddComponentParameter(26, "SkeletonType", SkeletonType.Rectangle);
        builder.AddComponentParameter(27, "Style", "margin-top: 4px; height: 36px; width: 128px; justify-self: end;");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(28, "\r\n    ");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "skeletonContainerContent");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "flowscriptEvaluatorContainer");
        builder.OpenComponent<ScriptView>(33);
        // Script is passed down but never assigned here; the parent must feed edited text back
        // through this parameter, or evaluations will use the older text.
        builder.AddComponentParameter(34, "Script", Script);
        builder.AddComponentParameter(35, "OnScriptChanged", EventCallback.Factory.Create<string>(this, new Action<string>(OnScriptChanged)));
        // The script view's execute action evaluates directly without setting _loadingResult, so
        // unlike the Evaluate button this path shows no spinner.
        builder.AddComponentParameter(36, "OnExecute", EventCallback.Factory.Create(this, new Action(OnExecute)));
        builder.AddComponentParameter(37, "TypeChecker", ViewModel?.TypeChecker);
        builder.AddComponentParameter(38, "CssClass", "diagnosticScriptView");
        builder.CloseComponent();
        builder.AddMarkupContent(39, "\r\n            ");
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "class", "flowscriptEvaluatorResult");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "flowscriptEvaluatorButtons");

        // For example, a 30000-character result shows the toggle while one of exactly 25000
        // characters does not, since only lengths above the limit match.
        if (ViewModel?.Result is { Length: > MaximumCharacterLimit })
        {
            // The escaped view always renders the limited text, so while it is on, the Show more
            // button stays in place but disabled instead of switching to Show less.
            if (!_showFullText || ShowEscapedCharacters)
            {
                builder.OpenComponent<MudButton>(44);
                builder.AddComponentParameter(45, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16.59 8.59L12 13.17 7.41 8.59 6 10l6 6 6-6z\"/>");
                builder.AddComponentParameter(46, "Disabled", ShowEscapedCharacters);
                builder.AddComponentParameter(47, "Style", "text-transform: none");
                builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnShowFullTextClick)));
                builder.AddAttribute(49, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(50, "\r\n                                Show more\r\n                            ");
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudButton>(51);
                builder.AddComponentParameter(52, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 8l-6 6 1.41 1.41L12 10.83l4.59 4.58L18 14z\"/>");
                builder.AddComponentParameter(53, "Style", "text-transform: none");
                builder.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnShowFullTextClick)));
                builder.AddAttribute(55, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(56, "\r\n                                Show less\r\n                            ");
                }));
                builder.CloseComponent();
            }
        }

        // The copy button passes the full, untruncated result to OnScriptCopyClicked, whatever is
        // currently on screen.
        builder.OpenComponent<MudIconButton>(57);
        builder.AddComponentParameter(58, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 1H4c-1.1 0-2 .9-2 2v14h2V3h12V1zm3 4H8c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z\"/>");
        builder.AddComponentParameter(59, "title", "Copy result to clipboard");
        builder.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(OnCopyResultClick)));
        builder.CloseComponent();
        builder.AddMarkupContent(61, "\r\n                    ");
        builder.OpenComponent<MudIconButton>(62);
        builder.AddComponentParameter(63, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M16,11h-1V3c0-1.1-0.9-2-2-2h-2C9.9,1,9,1.9,9,3v8H8c-2.76,0-5,2.24-5,5v7h18v-7C21,13.24,18.76,11,16,11z M19,21h-2v-3 c0-0.55-0.45-1-1-1s-1,0.45-1,1v3h-2v-3c0-0.55-0.45-1-1-1s-1,0.45-1,1v3H9v-3c0-0.55-0.45-1-1-1s-1,0.45-1,1v3H5v-5 c0-1.65,1.35-3,3-3h8c1.65,0,3,1.35,3,3V21z\"/></g>");
        builder.AddComponentParameter(64, "title", "Clear result");
        builder.AddComponentParameter(65, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ClearResult)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(66, "\r\n                ");
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "flowscriptEvaluatorResultText");

        // The spinner is added next to the result text rather than replacing it, so the previous
        // result stays visible while a new one is computed.
        if (_loadingResult)
        {
            builder.OpenComponent<MudProgressCircular>(69);
            builder.AddComponentParameter(70, "Color", Color.Primary);
            builder.AddComponentParameter(71, "Indeterminate", true);
            builder.AddComponentParameter(72, "Size", Size.Large);
            builder.AddComponentParameter(73, "Class", "flowscriptEvaluatorResultProgress");
            builder.CloseComponent();
        }

        // Escaped mode ignores _showFullText and always uses the limited text, while the plain
        // view follows the toggle through ResultText.
        if (ShowEscapedCharacters)
        {
            builder.OpenComponent<EscapedTextLine>(74);
            builder.AddComponentParameter(75, "Text", LimitedResultText());
            builder.AddComponentParameter(76, "ShowNewLines", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudText>(77);
            builder.AddComponentParameter(78, "Typo", Typo.body2);
            builder.AddAttribute(79, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(80, ResultText());
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(81, "\r\n            ");
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "flowscriptEvaluatorButtons");
        builder.OpenComponent<MudButton>(84);
        builder.AddComponentParameter(85, "Variant", Variant.Filled);
        builder.AddComponentParameter(86, "Color", Color.Primary);
        builder.AddComponentParameter(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action<MouseEventArgs>(OnEvaluateClick)));
        builder.AddAttribute(88, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(89, "\r\n                    Evaluate\r\n                ");
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    [Parameter] public string Script { get; set; } = "";

    /// <summary>
    /// The subscription is made in OnParametersSetAsync when a new instance arrives, and its Result
    /// and IsBusy values drive what is rendered.
    /// </summary>
    [Parameter] public FlowScriptEvaluatorViewModel? ViewModel { get; set; }
    [Parameter] public bool ShowEscapedCharacters { get; set; }
    [Parameter] public EventCallback<string> OnEvaluatorScriptChanged { get; set; }
    [Parameter] public EventCallback<string> OnScriptCopyClicked { get; set; }
    [Parameter] public EventCallback OnQueryWindowClick { get; set; }

    /// <summary>
    /// Returns the whole result only after Show more has been clicked; otherwise it returns at most
    /// the first MaximumCharacterLimit characters, and an empty string when there is no result.
    /// </summary>
    private string ResultText()
    {
        if (ViewModel?.Result is null)
            return string.Empty;

        return _showFullText ? ViewModel.Result : LimitedResultText();
    }

    private string LimitedResultText()
    {
        // Math.Min keeps the range inside the string. A 300-character result gives [..300], which
        // is the whole text, and a 40000-character result gives its first 25000 characters. A null
        // view model or result falls through to an empty string.
        return ViewModel?.Result?[..Math.Min(ViewModel.Result.Length, MaximumCharacterLimit)] ?? string.Empty;
    }

    protected override Task OnParametersSetAsync()
    {
        // Acts only on a non-null instance that differs from the one already tracked, so passing
        // the same view model again does not subscribe twice or rerun OnInitialized, and a null
        // parameter leaves the existing subscription as it is.
        if (ViewModel != null && ViewModel != _priorViewModel)
        {
            if (_priorViewModel != null)
                _priorViewModel.PropertyChanged -= OnPropertyChanged;

            ViewModel.PropertyChanged += OnPropertyChanged;
            _priorViewModel = ViewModel;
            _priorViewModel.OnInitialized();
        }

        return base.OnParametersSetAsync();
    }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The event may be raised off the renderer's synchronization context, so the update is
        // dispatched through InvokeAsync; the handler is void and cannot await, so the returned
        // task goes to CatchAndLog instead.
        InvokeAsync(() => UpdateResult(e)).CatchAndLog();
    }

    private void UpdateResult(PropertyChangedEventArgs e)
    {
        // Only a Result change stops the spinner and collapses the text; any other property change
        // still re-renders, which is how an IsBusy change toggles the loading class.
        if (e.PropertyName == nameof(FlowScriptEvaluatorViewModel.Result))
        {
            _loadingResult = false;
            _showFullText = false;
        }


        StateHasChanged();
    }

    private void OnScriptChanged(string scriptText)
    {
        // The returned task is not awaited, so the editor callback completes without waiting for
        // the parent's handler.
        OnEvaluatorScriptChanged.InvokeAsync(scriptText);
    }

    private void OnEvaluateClick(MouseEventArgs args)
    {
        // The flag is set before the call so the spinner is in place even if the result arrives
        // quickly; it stays set until a Result change event clears it.
        _loadingResult = true;
        ViewModel?.OnEvaluate(Script);
    }

    private void OnCopyResultClick()
    {
        OnScriptCopyClicked.InvokeAsync(ViewModel?.Result ?? string.Empty);
    }

    private void ClearResult()
    {
        ViewModel?.ClearText();
    }

    private void ToggleQueryWindow()
    {
        OnQueryWindowClick.InvokeAsync();
    }

    private void OnExecute()
    {
        ViewModel?.OnEvaluate(Script);
    }

    private void OnShowFullTextClick()
    {
        // No explicit StateHasChanged is needed here, because the callback was created with this
        // component as its receiver, so Blazor re-renders it after the handler runs.
        _showFullText = !_showFullText;
    }

    public void Dispose()
    {
        // Unsubscribes whichever instance the ViewModel parameter currently holds.
        if (ViewModel is not null)
            ViewModel.PropertyChanged -= OnPropertyChanged;
    }
}
