using System.ComponentModel;
using System.Globalization;
using Client.ViewModels;
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Flow.Client.Presenter.Version4Compatibility;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.Grid;

// The fork's grid and columns, not MudBlazor's of the same names.
using Client.Web.Component.Shared.Components.CustomDataGrid;

/// <summary>
/// The grid control of a user step: the grid's header (title, add, delete, search), then the rows
/// of the current page in the forked data grid with a pager. The layout follows the width of the
/// control's element; an editable row edits its cells in place through the row's detail view
/// model, so a page shows only once the detail view models of its rows are ready.
/// </summary>
public class DataGridControl : BaseControl<GridTableViewModel>
{
    private MudDataGrid<GridRowViewModel>? _grid;
    private DataGridHeader? _header;

    /// <summary>
    /// The rows per page last read from or written to the row provider for this grid.
    /// </summary>
    private int _rowsPerPage;

    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    private IJSObjectReference? _resizeListener;
    private DotNetObjectReference<DataGridControl>? _componentReference;

    private int CurrentPage => _grid?.CurrentPage ?? 0;

    private int RowsPerPage => _grid?.RowsPerPage ?? _rowsPerPage;

    protected override void ViewModelChanged(GridTableViewModel model)
    {
        _rowsPerPage = GridRowProvider.GetRowsPerPage(model.ItemControlId);
    }

    /// <summary>
    /// The rows may have come before the component listened, so the first page is set up here.
    /// </summary>
    protected override Task OnInitializedAsync() => SetupCurrentPage();

    /// <summary>
    /// Rows come (again) when the layout is first set and whenever the presenter replaces them
    /// (filter, sorting, added or deleted rows): the grid goes back to its first page and that
    /// page's detail view models are set up. Other changes only render again.
    /// </summary>
    protected override async void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(GridTableViewModel.Rows) or nameof(GridTableViewModel.UpdateRows))
        {
            _grid?.ResetCurrentPageToDefault();
            await SetupCurrentPage();
            return;
        }

        StateHasChanged();
    }

    /// <summary>
    /// A changed page size is kept for this grid; both a new page and a new size set up the
    /// detail view models of the page shown.
    /// </summary>
    private async Task OnPageStateChanged()
    {
        if (TryGetViewModel(out var model) && RowsPerPage != _rowsPerPage)
        {
            _rowsPerPage = RowsPerPage;
            GridRowProvider.PutRowsPerPage(model.ItemControlId, _rowsPerPage);
        }

        await SetupCurrentPage();
    }

    private async Task SetupCurrentPage()
    {
        if (TryGetViewModel(out var model))
        {
            await model.SetupDetailViewModels(RowsPerPage, CurrentPage);
        }

        StateHasChanged();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && ViewModel != null)
        {
            // The listener reports the element's width once at the start and after every change.
            _module = await Js.ImportModule("./_content/Client.Web.Component.Shared/WindowResizeListener.js");
            if (_module.TryGetValue(out var module))
            {
                _componentReference = DotNetObjectReference.Create(this);
                _resizeListener = await module.InvokeAsync<IJSObjectReference>(
                    "initialize", ViewModel.ControlId.ToString(), _componentReference, nameof(OnGridContainerResize));
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// The width is kept for the grids still to be made, and the columns are laid out for it.
    /// </summary>
    [JSInvokable]
    public async Task OnGridContainerResize(int width, int height)
    {
        if (!TryGetViewModel(out var model))
        {
            return;
        }

        GridSizer.Set(width);
        await model.CalculateLayoutSize(width);
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!TryGetViewModel(out var model))
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", model.ControlId.ToString());
        builder.AddAttribute(2, "class", "gridControl");

        builder.OpenComponent<DataGridHeader>(3);
        builder.AddComponentParameter(4, "Model", model);
        builder.AddComponentReferenceCapture(5, header => _header = (DataGridHeader)header);
        builder.CloseComponent();

        // Rows stay null until the first layout is set.
        if (model.Rows is null)
        {
            builder.OpenComponent<MudProgressLinear>(6);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            builder.AddComponentParameter(8, "Indeterminate", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudDataGrid<GridRowViewModel>>(9);
            builder.AddComponentParameter(10, "Items", model.Rows);
            builder.AddComponentParameter(11, "RowsPerPage", _rowsPerPage);
            builder.AddComponentParameter(12, "Loading", model.BusyState || !model.AreDetailViewModelsReady(RowsPerPage, CurrentPage));
            builder.AddComponentParameter(13, "Dense", model.RowHeight != GridRowHeight.Maximum);
            builder.AddComponentParameter(14, "Hover", true);
            builder.AddComponentParameter(15, "HorizontalScrollbar", true);
            builder.AddComponentParameter(16, "Elevation", 0);
            builder.AddComponentParameter(17, "PageStateChanged", EventCallback.Factory.Create(this, OnPageStateChanged));
            builder.AddComponentParameter(18, "OnFocusSearchRequested", EventCallback.Factory.Create(this, () => _header?.ToggleSearchField()));
            builder.AddComponentParameter(19, "Columns", (RenderFragment)(columns => RenderColumns(columns, model)));
            builder.AddComponentParameter(20, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<GridRowViewModel>>(0);
                pager.AddComponentParameter(1, "RowsPerPageString", model.RowsPerPageText);
                pager.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(21, grid => _grid = (MudDataGrid<GridRowViewModel>)grid);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// One column per header cell. The selection column leads the header and every row alike, so
    /// the header cell at index i belongs to each row's cell i, and a data column's cell in the
    /// row's detail view model comes after the selection column.
    /// </summary>
    private void RenderColumns(RenderTreeBuilder builder, GridTableViewModel model)
    {
        var headerCells = model.Header.Cells;
        int selectionColumns = headerCells.TakeWhile(cell => !cell.IsEditable).Count();
        for (int i = 0; i < headerCells.Count; i++)
        {
            int index = i;
            var headerCell = headerCells[index];
            bool isSelection = !headerCell.IsEditable;

            builder.OpenComponent<Column<GridRowViewModel>>(0);
            builder.SetKey(index);
            builder.AddComponentParameter(1, "Title", headerCell.Text);
            builder.AddComponentParameter(2, "Tag", isSelection ? "select-column" : null);
            builder.AddComponentParameter(3, "Style", $"width: {headerCell.Width}px; min-width: {headerCell.Width}px; {CellPadding(model.RowHeight)}");
            builder.AddComponentParameter(4, "HeaderTemplate", isSelection
                ? (RenderFragment)(header => RenderSelectionHeader(header, model, headerCell))
                : header => RenderSortableHeader(header, headerCell));
            builder.AddComponentParameter(5, "CellTemplate", (RenderFragment<CellContext<GridRowViewModel>>)(context => cell =>
            {
                cell.OpenElement(0, "td");
                cell.AddAttribute(1, "class", $"mud-table-cell {AlignmentClass(headerCell.TextAlignment)}");
                cell.AddAttribute(2, "style", CellStyle(model.RowHeight, context.Item.Cells[index]));
                if (isSelection)
                {
                    RenderSelectionCell(cell, headerCell, context.Item);
                }
                else
                {
                    RenderDataCell(cell, model, context.Item, headerCell, index, index - selectionColumns);
                }

                cell.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// A checkmark grid selects or deselects all rows from its header; other selection columns
    /// have an empty header.
    /// </summary>
    private void RenderSelectionHeader(RenderTreeBuilder builder, GridTableViewModel model, GridHeaderCellViewModel headerCell)
    {
        if (model.SelectionMode != GridSelectionMode.Checkmarks || headerCell.ColumnType != GridColumnType.DeleteRow)
        {
            return;
        }

        builder.OpenComponent<MudCheckBox<bool?>>(0);
        builder.AddComponentParameter(1, "Value", model.SelectedStatus switch
        {
            SelectednessStatus.All => true,
            SelectednessStatus.Some => null,
            _ => (bool?)false
        });
        builder.AddComponentParameter(2, "TriState", true);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<bool?>(this, _ => model.ToggleSelectAll()));
        builder.CloseComponent();
    }

    /// <summary>
    /// A click on a sortable column's title asks the presenter to sort by it; the sorted column
    /// shows its direction.
    /// </summary>
    private void RenderSortableHeader(RenderTreeBuilder builder, GridHeaderCellViewModel headerCell)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", $"gridHeaderCell {AlignmentClass(headerCell.TextAlignment)}");
        if (headerCell.IsSortable)
        {
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, headerCell.Click));
        }

        builder.AddContent(3, headerCell.Text);
        if (headerCell.IsSorted)
        {
            builder.OpenComponent<MudIcon>(4);
            builder.AddComponentParameter(5, "Icon", headerCell.SortDescending ? Icons.Material.Filled.ArrowDownward : Icons.Material.Filled.ArrowUpward);
            builder.AddComponentParameter(6, "Size", Size.Small);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// A checkbox for checkmark and delete selection, a radio mark where one row is chosen; a row
    /// that cannot be selected shows none.
    /// </summary>
    private void RenderSelectionCell(RenderTreeBuilder builder, GridHeaderCellViewModel headerCell, GridRowViewModel row)
    {
        if (!row.IsSelectable())
        {
            return;
        }

        bool isRadio = headerCell.ColumnType == GridColumnType.SelectRowRadio;
        builder.OpenComponent<MudCheckBox<bool>>(0);
        builder.AddComponentParameter(1, "Value", row.IsSelected);
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "Color", Color.Primary);
        if (isRadio)
        {
            builder.AddComponentParameter(4, "CheckedIcon", Icons.Material.Filled.RadioButtonChecked);
            builder.AddComponentParameter(5, "UncheckedIcon", Icons.Material.Filled.RadioButtonUnchecked);
        }

        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => row.IsSelected = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// An editable row whose detail view model is ready edits the cell in place; otherwise the
    /// cell's text shows.
    /// </summary>
    private void RenderDataCell(RenderTreeBuilder builder, GridTableViewModel model, GridRowViewModel row,
        GridHeaderCellViewModel headerCell, int index, int detailIndex)
    {
        if (row.IsReadOnly
            || !model.GetDetailViewModel(row.RowId).TryGetValue(out var detail)
            || detail.ColumnViewModels is not { } detailCells
            || detailIndex >= detailCells.Count)
        {
            builder.AddContent(0, row.Cells[index].Text);
            return;
        }

        switch (detailCells[detailIndex])
        {
            case GridTextCellViewModel textCell:
                builder.OpenComponent<AutoSizeTextField>(1);
                builder.AddComponentParameter(2, "ControlId", $"{model.ControlId}-{row.RowId}-{detailIndex}");
                builder.AddComponentParameter(3, "Model", textCell);
                builder.AddComponentParameter(4, "TextMode", headerCell.TextMode);
                builder.AddComponentParameter(5, "OnKeyUpEvent", (Action<KeyboardEventArgs>)(_ => { }));
                builder.CloseComponent();
                break;
            case GridNumericViewModel numericCell:
                builder.OpenComponent<MudNumericField<decimal?>>(6);
                builder.AddComponentParameter(7, "HideSpinButtons", true);
                builder.AddComponentParameter(8, "Margin", Margin.Dense);
                builder.AddComponentParameter(9, "Format", "");
                builder.AddComponentParameter(10, "Culture", CultureInfo.CurrentCulture);
                builder.AddComponentParameter(11, "Value", numericCell.Value);
                builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => numericCell.Value = value));
                builder.CloseComponent();
                break;
            case GridCheckboxViewModel checkboxCell:
                builder.OpenComponent<MudCheckBox<bool>>(13);
                builder.AddComponentParameter(14, "Dense", true);
                builder.AddComponentParameter(15, "Color", Color.Primary);
                builder.AddComponentParameter(16, "Value", checkboxCell.IsChecked);
                builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => checkboxCell.IsChecked = value));
                builder.CloseComponent();
                break;
            case GridValueListCellViewModel valueListCell:
                builder.OpenComponent<MudSelect<GridValueListCellViewModel.ListItem>>(18);
                builder.AddComponentParameter(19, "Dense", true);
                builder.AddComponentParameter(20, "Margin", Margin.Dense);
                builder.AddComponentParameter(21, "Value", valueListCell.SelectedItem);
                builder.AddComponentParameter(22, "ToStringFunc", new Func<GridValueListCellViewModel.ListItem?, string?>(item => item?.Value));
                builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<GridValueListCellViewModel.ListItem>(this, item => valueListCell.SelectedItem = item));
                builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(items =>
                {
                    foreach (var item in valueListCell.Items)
                    {
                        items.OpenComponent<MudSelectItem<GridValueListCellViewModel.ListItem>>(0);
                        items.AddComponentParameter(1, "Value", item);
                        items.CloseComponent();
                    }
                }));
                builder.CloseComponent();
                break;
            case GridStaticCellViewModel staticCell:
                builder.AddContent(25, staticCell.Text);
                break;
        }
    }

    private static string CellPadding(GridRowHeight rowHeight) =>
        $"padding: {GridSpacingHelper.HeightPadding(rowHeight)}px {GridSpacingHelper.SidePadding(rowHeight)}px;";

    /// <summary>
    /// A cell's own colour, else its row's, fills the cell.
    /// </summary>
    private static string CellStyle(GridRowHeight rowHeight, GridCellViewModel cell) =>
        CellPadding(rowHeight) + cell.CellColor.Select(color => $" background-color: {color.ToWebColor()};").Otherwise(string.Empty);

    private static string AlignmentClass(TextAlignment alignment) => alignment switch
    {
        TextAlignment.Center => "mud-table-cell-align-center",
        TextAlignment.Right => "mud-table-cell-align-right",
        _ => "mud-table-cell-align-left"
    };

    protected override async ValueTask Dispose(GridTableViewModel model)
    {
        if (_resizeListener is not null)
        {
            await _resizeListener.InvokeVoidAsync("dispose");
            await _resizeListener.DisposeAsync();
        }

        if (_module.TryGetValue(out var module))
        {
            await module.DisposeAsync();
        }

        _componentReference?.Dispose();
    }

    [Inject] private IJSRuntime Js { get; set; } = null!;

    [Inject] private IGridRowProvider GridRowProvider { get; set; } = null!;

    [Inject] private GridCalculatedSizeState GridSizer { get; set; } = null!;
}
