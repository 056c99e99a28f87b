/*
 * Dialog body for adding a grid row. On initialization it looks up a detail presenter for RowId,
 * wraps it in a GridDetailViewModel and renders one labelled editor per column cell, and each edit
 * is written straight back into that cell's view model. Add closes the dialog with an Ok result,
 * while Cancel, the close button and Escape delete the row only when the view model marks it as
 * new. After the first render it registers as a key listener and hides the body scrollbar.
 * DisposeAsync undoes both and drops the view model event subscriptions, and property changes
 * other than IsBusy trigger a re-render.
 */
using System.Globalization;
using Client.ViewModels.Controls.Grid;
using Client.Web.Component.Shared.Components.CustomMenuSelection;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Client.Web.Component.Svgs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.Grid;

using ElbeRix.Framework.Util;

public class GridAddRowDetail: ComponentBase, IAsyncDisposable, IKeyListener
{
    /// <summary>
    /// SVG path markup handed to the title bar's MudIconButton as its Icon.
    /// </summary>
    private const string CloseIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>";

    /// <summary>
    /// Supplied by the surrounding MudBlazor dialog; both Add and CloseDetailView call Close on it.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance Dialog { get; set; }

    [Parameter]
    public GridInstanceId InstanceId { get; set; }

    [Parameter]
    public GridRowId RowId { get; set; }

    /// <summary>
    /// Stays null when no presenter exists for RowId, and RenderCells, Cancel and DisposeAsync all
    /// check for that.
    /// </summary>
    private GridDetailViewModel _viewModel;
    /// <summary>
    /// Set only after the first render connects to KeyEventService, so null means there is nothing
    /// to disconnect.
    /// </summary>
    private Guid? _connectionId;
    /// <summary>
    /// Index of the first editable cell, which gets AutoFocus; -1 means no field is focused.
    /// </summary>
    private int _firstInput = -1;
    /// <summary>
    /// Starts empty, so labels render as empty strings (or the literal Cancel fallback) until a
    /// presenter is found.
    /// </summary>
    private IMaybe<IGridStrings> _strings = Actually.No<IGridStrings>();

    /// <summary>
    /// Title, body and action buttons are passed as render fragments, so each is rebuilt from the
    /// current state on every render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.Element);
        builder.AddComponentParameter(2, "Class", "gridAddRowDialog");
        builder.AddComponentParameter(3, "TitleContent", (RenderFragment) RenderTitle);
        builder.AddComponentParameter(4, "DialogContent", (RenderFragment) RenderContent);
        builder.AddComponentParameter(5, "DialogActions", (RenderFragment) RenderActions);
        builder.CloseComponent();
    }

    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "Class", "gridAddRowDialogTitle");

        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "Typo", Typo.h6);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment) (content => content.AddContent(0, _strings.SelectOrEmpty(x => x.AddText))));
        builder.CloseComponent();

        builder.OpenComponent<MudIconButton>(6);
        // The close button and the action bar's Cancel button both call Cancel; here the label
        // falls back to an empty string.
        builder.AddComponentParameter(7, "aria-label", _strings.SelectOrEmpty(x => x.Cancel));
        builder.AddComponentParameter(8, "Icon", CloseIcon);
        builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(0);
        // Caps the form at 600px so a long list of columns scrolls inside the dialog.
        builder.AddComponentParameter(1, "Style", "max-height: 600px; overflow-y: scroll");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment) RenderCells);
        builder.CloseComponent();
    }

    private void RenderCells(RenderTreeBuilder builder)
    {
        // Without a view model the loop sees no cells and the body stays empty.
        var cells = _viewModel?.ColumnViewModels ?? Enumerable.Empty<GridDetailCellViewModel>();

        // Pairs each cell with its position so the AutoFocus check can compare it against
        // _firstInput.
        foreach (var (cell, index) in cells.Select((v, i) => (v, i)))
        {
            // Each cell type uses its own sequence range (0-9, 10-22, 23-28, 29-36, 37-48), so
            // frames from different branches are not matched with each other in the diff; cells of
            // any other type render nothing.
            if (cell is GridTextCellViewModel textCell)
            {
                builder.OpenComponent<ControlPrompt>(0);
                builder.AddComponentParameter(1, "Prompt", textCell.Title);
                builder.CloseComponent();

                builder.OpenComponent<MudTextField<string>>(2);
                builder.AddComponentParameter(3, "Class", "mb-5 gridAddRowTextField");
                builder.AddComponentParameter(4, "Variant", Variant.Outlined);
                builder.AddComponentParameter(5, "InputType", InputType.Text);
                builder.AddComponentParameter(6, "AutoFocus", index == _firstInput);
                builder.AddComponentParameter(7, "Margin", Margin.Dense);
                builder.AddComponentParameter(8, "Value", textCell.TextValue);
                // Edits go straight into the cell view model, and Add copies nothing back.
                builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => textCell.TextValue = value));
                builder.CloseComponent();
            }
            else if (cell is GridValueListCellViewModel valueListCell)
            {
                builder.OpenComponent<ControlPrompt>(10);
                builder.AddComponentParameter(11, "Prompt", valueListCell.Title);
                builder.CloseComponent();

                // Value lists and checkboxes take no AutoFocus, so if the first editable cell is
                // one of them no field is focused.
                builder.OpenComponent<MenuSelection<GridValueListCellViewModel.ListItem>>(12);
                builder.AddComponentParameter(13, "Class", "mb-5");
                builder.AddComponentParameter(14, "Value", valueListCell.SelectedItem);
                // The options are requested through FilterValueList, bound to this particular
                // cell.
                builder.AddComponentParameter(15, "SearchFunc", new Func<string, bool, Task<IEnumerable<GridValueListCellViewModel.ListItem>>>((text, firstSearch) => FilterValueList(valueListCell, text, firstSearch)));
                // Items with a null or whitespace Value display as a zero-width space, which gives
                // a non-empty but invisible text.
                builder.AddComponentParameter(16, "ToStringFunc", new Func<GridValueListCellViewModel.ListItem, string>(item => string.IsNullOrWhiteSpace(item?.Value) ? "\u200B" : item.Value));
                builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<GridValueListCellViewModel.ListItem>(this, item => valueListCell.SelectedItem = item));
                builder.AddComponentParameter(18, "MaxItems", (int?) null);
                builder.AddComponentParameter(19, "Dense", true);
                builder.AddComponentParameter(20, "Margin", Margin.Dense);
                builder.AddComponentParameter(21, "Variant", Variant.Outlined);
                builder.AddComponentParameter(22, "SelectValueOnTab", true);
                builder.CloseComponent();
            }
            else if (cell is GridStaticCellViewModel staticCell)
            {
                builder.OpenComponent<ControlPrompt>(23);
                builder.AddComponentParameter(24, "Prompt", staticCell.Title);
                builder.CloseComponent();

                builder.OpenComponent<MudText>(25);
                builder.AddComponentParameter(26, "Class", "mb-5");
                builder.AddComponentParameter(27, "Typo", Typo.body1);
                builder.AddComponentParameter(28, "ChildContent", (RenderFragment) (content => content.AddContent(0, staticCell.Text)));
                builder.CloseComponent();
            }
            else if (cell is GridCheckboxViewModel checkboxCell)
            {
                // Checkboxes carry their title as Label instead of a ControlPrompt above the
                // field.
                builder.OpenComponent<MudCheckBox<bool>>(29);
                builder.AddComponentParameter(30, "Class", "mb-5");
                builder.AddComponentParameter(31, "Label", checkboxCell.Title);
                builder.AddComponentParameter(32, "Color", Color.Primary);
                builder.AddComponentParameter(33, "UncheckedColor", (Color?) Color.Default);
                builder.AddComponentParameter(34, "Dense", true);
                builder.AddComponentParameter(35, "Value", checkboxCell.IsChecked);
                builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => checkboxCell.IsChecked = value));
                builder.CloseComponent();
            }
            else if (cell is GridNumericViewModel numericCell)
            {
                builder.OpenComponent<ControlPrompt>(37);
                builder.AddComponentParameter(38, "Prompt", numericCell.Title);
                builder.CloseComponent();

                builder.OpenComponent<MudNumericField<decimal?>>(39);
                builder.AddComponentParameter(40, "Class", "mb-5 gridAddRowTextField");
                builder.AddComponentParameter(41, "HideSpinButtons", true);
                builder.AddComponentParameter(42, "Margin", Margin.Dense);
                builder.AddComponentParameter(43, "AutoFocus", index == _firstInput);
                builder.AddComponentParameter(44, "Variant", Variant.Outlined);
                builder.AddComponentParameter(45, "Format", "");
                // Numbers are displayed and parsed with the current culture.
                builder.AddComponentParameter(46, "Culture", CultureInfo.CurrentCulture);
                builder.AddComponentParameter(47, "Value", numericCell.Value);
                builder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => numericCell.Value = value));
                builder.CloseComponent();
            }
        }
    }

    private void RenderActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Color", Color.Surface);
        builder.AddComponentParameter(2, "Variant", Variant.Filled);
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        // Unlike the other labels, this one falls back to the literal Cancel when no strings are
        // available.
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment) (content => content.AddContent(0, _strings.Select(x => x.Cancel).Otherwise("Cancel"))));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(5);
        builder.AddComponentParameter(6, "Color", Color.Primary);
        builder.AddComponentParameter(7, "Variant", Variant.Filled);
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Add));
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment) (content => content.AddContent(0, _strings.SelectOrEmpty(x => x.CreateText))));
        builder.CloseComponent();
    }
    
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // When no presenter exists for RowId nothing below runs, and the dialog renders with no
        // cells.
        ViewInjector.GetGridDetailPresenter(RowId).IfSome(presenter =>
        {
            _strings = ViewInjector.CreateGridStrings().ToSome();
            _viewModel = new(RowId, presenter);
            _viewModel.OnCloseView += CloseDetailView;
            _viewModel.PropertyChanged += OnPropertyChanged;
            
            // Example: cells [Static, Text, Numeric] give 1, so the text field is focused; an
            // all-static, empty or null list gives -1.
            _firstInput = _viewModel.ColumnViewModels != null && _viewModel.ColumnViewModels.Any() 
                ? _viewModel.ColumnViewModels.FirstIndexOrNone(x => x is not GridStaticCellViewModel).Otherwise(() => -1)
                : -1;
        });
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Registration waits for the first render, so a component that never renders neither
            // connects nor hides the scrollbar.
            _connectionId = KeyEventService.Connect(this, (int) KeyEventService.Priority.Dialog);
            await ScrollLock.SetScrollbarVisibility(false, ScrollLockElement.Body);
        }
        
        await base.OnAfterRenderAsync(firstRender);
    }

    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Auto-repeated key events are ignored, so holding Escape cancels only once; every path
        // returns true.
        if (args.Repeat)
        {
            return ValueTask.FromResult(true);
        }
        
        if (args.Key == "Escape")
        {
            Cancel();
        }
        
        return ValueTask.FromResult(true);
    }
    
    private Task<IEnumerable<GridValueListCellViewModel.ListItem>> FilterValueList(GridValueListCellViewModel cellViewModel, string value, bool firstSearch)
    {
        if (cellViewModel.Items == null)
        {
            return Task.FromResult((IEnumerable<GridValueListCellViewModel.ListItem>) new List<GridValueListCellViewModel.ListItem>());
        }
            
        // Example: items Apple, grape and Pear with text ap return Apple and grape, since the
        // match ignores case. Empty text or the first search returns the full list, and items with
        // a null Value never match a non-empty text.
        return string.IsNullOrEmpty(value) || firstSearch ? 
            Task.FromResult((IEnumerable<GridValueListCellViewModel.ListItem>) cellViewModel.Items) : 
            Task.FromResult(cellViewModel.Items.Where(e => e.Value?.Contains(value, StringComparison.InvariantCultureIgnoreCase) == true));
    }

    private void CloseDetailView(object s, EventArgs e)
    {
        // The event may arrive outside the renderer's context, so Close is marshalled through
        // InvokeAsync and its task is handed to CatchAndLog instead of being awaited.
        InvokeAsync(() => Dialog.Close(DialogResult.Ok(true))).CatchAndLog();
    }

    private void Add()
    {
        // Gives the same Ok(true) result as a close requested by the view model; the edits already
        // live in the cell view models.
        Dialog.Close(DialogResult.Ok(true));
    }
    
    private async void OnPropertyChanged(object b, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // IsBusy changes are skipped, and every other change re-renders through InvokeAsync
        // because the event may be raised off the renderer's context.
        if (e.PropertyName == nameof(GridDetailViewModel.IsBusy))
        {
            return;
        }
        
        await InvokeAsync(StateHasChanged);
    }

    private void Cancel()
    {
        // Only a row the view model reports as new is deleted; for an existing row Cancel changes
        // nothing here.
        if (_viewModel?.IsNew == true)
        {
            _viewModel.DeleteRow();
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Runs even when the first render never happened, so the body scrollbar is made visible
        // again on every disposal.
        await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
        if (_viewModel != null)
        {
            // Unsubscribing stops the view model from calling back into a disposed component.
            _viewModel.OnCloseView -= CloseDetailView;
            _viewModel.PropertyChanged -= OnPropertyChanged;
        }

        if (_connectionId is not null)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }
    }
    
    [Inject]
    private ScrollLockService ScrollLock { get; set; } = null!;

    [Inject]
    private KeyEventService KeyEventService { get; set; } = null!;

    [Inject]
    private IViewInjector ViewInjector { get; set; } = null!;
}
