/*
 * Shows one sub-task errand list as a MudBlazor dialog and keeps its scroll position across
 * visits. OnInitialized looks up the list's presenter by ErrandListId through ViewInjector, wraps
 * it in a SubTaskErrandListViewModel and subscribes to its events. The hand-built render tree
 * shows a header with the title, an optional Add button and a close button, then one outlined
 * button per errand. Opening an errand stores its index in SubTaskItemState, and the next first
 * render passes that index to a JavaScript scroll function. Closing the dialog clears that state
 * and removes the presenter, while DisposeAsync only detaches listeners and releases the module.
 */
using Client.ViewModels;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Dialogs;

public class SubTaskDialog : ComponentBase, IAsyncDisposable, IKeyListener
{
    /// <summary>
    /// Inline SVG path markup, passed as the Icon parameter of MudIcon and MudIconButton.
    /// </summary>
    private const string AddIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18 13h-5v5c0 .55-.45 1-1 1s-1-.45-1-1v-5H6c-.55 0-1-.45-1-1s.45-1 1-1h5V6c0-.55.45-1 1-1s1 .45 1 1v5h5c.55 0 1 .45 1 1s-.45 1-1 1z\"/>";
    private const string CloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z\"/>";
    private const string DoneIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9 16.17L5.53 12.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41l4.18 4.18c.39.39 1.02.39 1.41 0L20.29 7.71c.39-.39.39-1.02 0-1.41-.39-.39-1.02-.39-1.41 0L9 16.17z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";

    [Inject] private IDialogStrings DialogStrings { get; set; }
    [Inject] private KeyEventService KeyEventService { get; set; }
    [Inject] private IJSRuntime Js { get; set; }
    [Inject] private ISubTaskItemState SubTaskItemState { get; set; }
    [Inject] private IViewInjector ViewInjector { get; set; }
    [Inject] private INavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Empty until the first render imports the scroll module; DisposeAsync disposes the module and
    /// sets this back to empty.
    /// </summary>
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

    /// <summary>
    /// Stays null when no presenter exists for ErrandListId, so rendering and every handler check
    /// it first.
    /// </summary>
    private SubTaskErrandListViewModel _viewModel;

    /// <summary>
    /// Set only after the first render; while it is null, DisposeAsync skips disconnecting from
    /// KeyEventService.
    /// </summary>
    private Guid? _connectionId;

    [CascadingParameter] public IMudDialogInstance MudDialog { get; set; }

    [Parameter] public Guid ErrandListId { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders. A
    /// backdrop click goes to CloseDialog, so it cleans up the same way as the close button and
    /// Escape.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "subTaskDialogContainer");
        builder.AddComponentParameter(2, "DefaultFocus", DefaultFocus.FirstChild);
        builder.AddComponentParameter(3, "OnBackdropClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
        builder.AddAttribute(4, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        // Without a view model the dialog frame renders with no content.
        if (_viewModel == null)
        {
            return;
        }

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", "display: flex; align-items: center;");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "subTaskDialogTitle");
        builder.OpenComponent<MudText>(9);
        builder.AddComponentParameter(10, "Typo", Typo.body1);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(title => title.AddContent(12, _viewModel.Title)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(13, " ");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "subTaskDialogButtonContainer");
        // The Add button appears only when the view model allows adding; the close button below is
        // always rendered.
        if (_viewModel.CanAddErrand)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "style", "margin-right: 4px;");
            builder.OpenComponent<MudButton>(18);
            builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickAdd));
            builder.AddComponentParameter(20, "Color", Color.Primary);
            builder.AddComponentParameter(21, "Style", "display: flex; align-items: center; color: #FFFFFF");
            builder.AddComponentParameter(22, "Variant", Variant.Filled);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudIcon>(24);
                content.AddComponentParameter(25, "Icon", AddIcon);
                content.AddComponentParameter(26, "Class", "subTaskAddErrandButton");
                content.CloseComponent();
                content.AddMarkupContent(27, " ");
                content.OpenComponent<MudText>(28);
                content.AddComponentParameter(29, "Style", "padding-left: 4px;");
                content.AddAttribute(30, "ChildContent", (RenderFragment)(text => text.AddContent(31, DialogStrings.Add)));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenComponent<MudIconButton>(32);
        builder.AddComponentParameter(33, "Size", Size.Medium);
        builder.AddComponentParameter(34, "Icon", CloseIcon);
        builder.AddComponentParameter(35, "Edge", Edge.Start);
        builder.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
        builder.AddComponentParameter(37, "Style", "margin-left: auto;");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(38, " ");

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "subTaskDialogErrandList");
        // A null errand collection gives an empty list container instead of an exception.
        if (_viewModel.Errands != null)
        {
            foreach (var errand in _viewModel.Errands)
            {
                BuildErrand(builder, errand);
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one errand row. The same sequence numbers repeat for each errand, which Blazor
    /// accepts inside a loop. The div id is errand.Index(), the same value OpenErrand stores and
    /// OnAfterRenderAsync later passes as text to ScrollToFragment.
    /// </summary>
    private void BuildErrand(RenderTreeBuilder builder, Errand errand)
    {
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "id", errand.Index());
        builder.AddAttribute(43, "class", "subTaskListErrand");
        builder.OpenComponent<MudButton>(44);
        builder.AddComponentParameter(45, "Class", "subtaskItemButton");
        builder.AddComponentParameter(46, "Variant", Variant.Outlined);
        // A completed errand gets a grey background and a disabled button, so it cannot be opened
        // again.
        builder.AddComponentParameter(47, "Style", ErrandListItemStyle(errand.IsCompleted()));
        builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenErrand(errand)));
        builder.AddComponentParameter(49, "Disabled", errand.IsCompleted());
        builder.AddAttribute(50, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(51, "div");
            content.AddAttribute(52, "style", "display: flex");

            content.OpenElement(53, "div");
            // The style method gets IconVisible, not completion. A row that only shows a delete
            // button is therefore also narrowed to 90% width, leaving room for the icons on the
            // right.
            content.AddAttribute(54, "style", ErrandListItemContentStyle(IconVisible(errand)));
            content.AddAttribute(55, "class", "subTaskListItemButton");
            content.OpenElement(56, "div");
            content.AddAttribute(57, "style", "display: flex; align-items: center;");
            content.AddAttribute(58, "class", "subtaskTextContainer");
            content.OpenComponent<MudText>(59);
            content.AddComponentParameter(60, "Typo", Typo.body1);
            content.AddComponentParameter(61, "Style", "text-align: left; font-weight: bold; width: 100%");
            content.AddAttribute(62, "ChildContent", (RenderFragment)(title => title.AddContent(63, errand.Title())));
            content.CloseComponent();
            content.CloseElement();
            // Each blurb pair becomes one chip with the text "Item1: Item2". The chips follow the
            // errand's disabled state.
            foreach (var blurb in errand.Blurbs())
            {
                content.OpenComponent<MudChip<string>>(64);
                content.AddComponentParameter(65, "Variant", (Variant?)Variant.Outlined);
                content.AddComponentParameter(66, "Class", "subTaskChipContentOverflow");
                content.AddComponentParameter(67, "Disabled", errand.IsCompleted());
                content.AddComponentParameter(68, "tabindex", "-1");
                content.AddAttribute(69, "ChildContent", (RenderFragment)(chip =>
                {
                    chip.OpenComponent<MudText>(70);
                    chip.AddComponentParameter(71, "Typo", Typo.body2);
                    chip.AddComponentParameter(72, "Class", "textOverflowStyleOneRow");
                    chip.AddAttribute(73, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(74, blurb.Item1);
                        text.AddContent(75, ": ");
                        text.AddContent(76, blurb.Item2);
                    }));
                    chip.CloseComponent();
                }));
                content.CloseComponent();
            }
            content.CloseElement();

            content.AddMarkupContent(77, " ");

            content.OpenElement(78, "div");
            content.AddAttribute(79, "style", "display: flex; margin-left: auto; align-items: center;");
            if (errand.IsCompleted())
            {
                content.OpenComponent<MudIcon>(80);
                content.AddComponentParameter(81, "Icon", DoneIcon);
                content.AddComponentParameter(82, "Style", "margin-left: auto;");
                content.CloseComponent();
            }
            // This button is rendered inside the errand button. It calls RemoveErrand directly,
            // without a null check, because BuildErrand runs only when _viewModel exists.
            if (errand.IsRemovable())
            {
                content.OpenComponent<MudIconButton>(83);
                content.AddComponentParameter(84, "Icon", DeleteIcon);
                content.AddComponentParameter(85, "Edge", Edge.Start);
                content.AddComponentParameter(86, "Style", "z-index: 999; margin-left: 4px");
                content.AddComponentParameter(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _viewModel.RemoveErrand(errand)));
                content.CloseComponent();
            }
            content.CloseElement();

            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// If the lookup fails, no view model is created and no events are subscribed. The dialog then
    /// renders empty, and its handlers do nothing with the view model.
    /// </summary>
    protected override void OnInitialized()
    {
        if (ViewInjector.GetErrandListPresenter(ErrandListId).TryGetValue(out var presenter))
        {
            _viewModel = new SubTaskErrandListViewModel(presenter);
            _viewModel.TransitionedToExecution += StartExecution;
            _viewModel.PropertyChanged += OnPropertyChanged;
        }
        base.OnInitialized();
    }

    /// <summary>
    /// Runs once after the first render because JS interop is not available before then.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _module = await Js.ImportModule("./_content/Client.Web.Component.Shared/ScrollToRow.js");
            // Registers this dialog as a key listener so OnKeyDown receives Escape. The returned
            // id is kept for Disconnect.
            _connectionId = KeyEventService.Connect(this, 2);

            // Scrolls only if the module loaded, a view model exists and a stored index above zero
            // exists. For example, if errand 3 was opened earlier, the state holds 3 and
            // ScrollToFragment receives "3". Index 0 never scrolls.
            if (_module.TryGetValue(out var module) && _viewModel != null && SubTaskItemState.GetNumberOfScrolledRows(_viewModel.Identity) > 0)
            {
                await module.InvokeVoidAsync("ScrollToFragment", SubTaskItemState.GetNumberOfScrolledRows(_viewModel.Identity).ToString());
            }
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Auto-repeated key events are ignored, and only Escape does anything. Every path returns
    /// true.
    /// </summary>
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        if (args.Repeat) { return ValueTask.FromResult(true); }

        if (args.Key == "Escape")
        {
            CloseDialog();
        }
        return ValueTask.FromResult(true);
    }

    private void OnClickAdd()
    {
        _viewModel?.AddErrand();
    }

    /// <summary>
    /// Before the view model opens the errand, its index is stored under the list's identity, so
    /// the next time this dialog is shown it scrolls back to the errand. This state survives
    /// DisposeAsync and is cleared only by CloseDialog.
    /// </summary>
    private void OpenErrand(Errand errand)
    {
        if (_viewModel != null)
        {
            SubTaskItemState.SetVisibility(_viewModel.Identity, false);
            SubTaskItemState.SetNumberOfScrolledRows(_viewModel.Identity, errand.Index());
            _viewModel.OpenErrand(errand);
        }
    }

    private bool IconVisible(Errand errand)
    {
        return errand.IsCompleted() || errand.IsRemovable();
    }

    /// <summary>
    /// An async void handler is needed to match the event signature. InvokeAsync runs the
    /// navigation on the component's dispatcher, whichever thread raised the event.
    /// </summary>
    private async void StartExecution(object? sender, TransitionedToExecutionViewEventArgs e)
    {
        await InvokeAsync(() => NavigationManager.NavigateToExecution(e.ExecutionId));
    }

    /// <summary>
    /// Shared by the backdrop click, the close button and Escape. It discards the stored scroll
    /// state, closes the dialog and drops the presenter, so reopening the list starts fresh. When
    /// no view model exists, only the dialog and presenter steps run.
    /// </summary>
    private void CloseDialog()
    {
        if (_viewModel != null)
        {
            SubTaskItemState.Remove(_viewModel.Identity);
        }
        MudDialog.Close();
        ViewInjector.RemoveErrandListPresenter(ErrandListId);
    }

    /// <summary>
    /// Any property change on the view model triggers a re-render. The render is routed through
    /// InvokeAsync so it runs on the renderer's dispatcher.
    /// </summary>
    private async void OnPropertyChanged(object? sender, object? e)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Undoes the first-render and initialization setup in reverse. The module reference is reset
    /// after disposal, so a second call finds nothing to dispose. Visibility is set to false, but
    /// the stored scroll index is left alone.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_connectionId != null)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }

        if (_module.TryGetValue(out var module))
        {
            await module.DisposeAsync();
            _module = Actually.No<IJSObjectReference>();
        }

        if (_viewModel != null)
        {
            _viewModel.TransitionedToExecution -= StartExecution;
            _viewModel.PropertyChanged -= OnPropertyChanged;

            SubTaskItemState.SetVisibility(_viewModel.Identity, false);
        }
    }

    /// <summary>
    /// A completed errand gets background #f5f5f5 and an open one gets "none". Both keep a minimum
    /// height of 86px.
    /// </summary>
    private string ErrandListItemStyle(bool isCompleted)
    {
        return $"display: block; background-color: {(isCompleted ? "#f5f5f5" : "none")}; min-height: 86px;";
    }

    /// <summary>
    /// Despite its parameter name, this receives IconVisible. True gives "display: block; width:
    /// 90%", and false gives width 100%.
    /// </summary>
    private string ErrandListItemContentStyle(bool isCompleted)
    {
        var width = isCompleted ? "90%" : "100%";
        return $"display: block; width: {width}";
    }
}
