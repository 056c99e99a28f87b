/*
 * Table view model for a grid control that sits between a grid presenter and the view. The
 * presenter pushes state in through Initialize, UpdateRows and the Update* methods. User actions
 * such as filter, add, delete, sort and row selection go back out as presenter actions. Layout is
 * computed asynchronously by a layout factory for a pixel width, taken from a cached size or
 * measured from the UI. After that, the header and row view models are rebuilt from the stored
 * columns. Editable rows get detail view models, which are created on demand per page and cached
 * by row id.
 */
using System.Collections.Concurrent;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Flow.Client.Presenter.Version4Compatibility;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// The view model of the grid control that implements <see cref="IGridTableView"/>. It owns the presenter, children
/// and aspects of layout management. It explicitly inherits <see cref="ControlViewModel"/>.
/// </summary>
public class GridTableViewModel : ControlViewModel, IGridTableView
{
    private readonly IGridTablePresenter _presenter;
    private readonly Func<int> _getWidth; // returns the pixel width after detecting it from the UI
    
    private readonly ITextMeasurerProvider _textMeasurerProvider;
    private readonly GridCalculatedSizeState _gridSizer;

    private readonly IColumnSizeLookup
        _columnSizeLookup; // We need a way to retrieve and store calculated grid text cell sizes in images in Avalonia because that's an expensive calculation.
    /// <summary>
    /// The most recent layout. Header cells read their width from it through a delegate, so they
    /// follow a recalculated layout without being rebuilt.
    /// </summary>
    private GridTableLayout _layout;
    /// <summary>
    /// Null until Initialize stores it; CalculateLayoutSize does nothing while it is null.
    /// </summary>
    private IGridLayoutFactory? _layoutFactory;

    /// <summary>
    /// The width the current _layout was computed for. Together with a non-null _layout, it lets
    /// repeated calls for the same width be skipped.
    /// </summary>
    private int _latestCalculated;

    /// <summary>
    /// Dependencies are stored before Enrol and OnInitialize.Start, so every field is set by the
    /// time the presenter's initialize action begins.
    /// </summary>
    public GridTableViewModel(
        IGridTablePresenter presenter,
        Func<int> getWidth,
        Action<IControlPresenter> presenterGotFocus,
        ITextMeasurerProvider textMeasurerProvider,
        GridCalculatedSizeState gridSizer,
        IColumnSizeLookup columnSizeLookup)
        : base(presenter, presenterGotFocus)
    {
        _presenter = presenter;
        _textMeasurerProvider = textMeasurerProvider;
        _gridSizer = gridSizer;
        _columnSizeLookup = columnSizeLookup;
        _getWidth = getWidth;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    /***********************************************
     * Main grid content and table definition
     ***********************************************/
    public IReadOnlyList<GridRowViewModel> Rows { get; private set; }

    public GridHeaderRowViewModel Header { get; private set; }

    /// <summary>
    /// Starts as an empty list, so the column count and header building never meet null before
    /// Initialize replaces it.
    /// </summary>
    IReadOnlyList<GridTableColumn> _columns = new List<GridTableColumn>();

    /// <summary>
    /// Shared empty result that GetDetailViewModel returns when no detail is cached for a row.
    /// </summary>
    private static readonly IMaybe<GridDetailViewModel> None = new None<GridDetailViewModel>();

    public IMaybe<GridDetailViewModel> DetailViewModel { get; private set; } = Actually.No<GridDetailViewModel>();
    public GridSelectionMode SelectionMode { get; private set; }
    public string Title { get; private set; }
    public GridInstanceId InstanceId { get; private set; }
    public SelectednessStatus SelectedStatus { get; private set; }
    public bool AllowAdd { get; private set; }
    public bool AllowDelete { get; private set; }
    public string AddText { get; private set; }
    public string DeleteText { get; private set; }
    /// <summary>
    /// Writable by the view; Filter sends whatever value it holds at that moment to the presenter.
    /// </summary>
    public string SearchFilter { get; set; } = string.Empty;
    public GridRowHeight RowHeight { get; private set; }
    public bool DeleteEnabled { get; private set; }
    public bool BusyState { get; private set; }
    public bool ShowMore { get; private set; }
    public Guid ItemControlId { get; private set; }
    public bool IsReadOnly { get; private set; }
    public string RowsPerPageText { get; private set; }
    public string SearchText { get; private set; }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }
    
    /// <summary>
    /// Copies the settings into properties, stores the layout factory and columns, and computes the
    /// layout. Only then does it build the header and rows, announce Rows, and start the
    /// presenter's OnStarted action.
    /// </summary>
    public async void Initialize(IReadOnlyList<GridTableColumn> columns, IReadOnlyList<GridTableRow> rows,
        IMaybe<GridSorting> sorting, IGridLayoutFactory layoutFactory,
        GridSelectionMode gridSelectionMode, bool isReadOnly, bool allowAdd, bool allowDelete,
        string addText, string deleteText, string searchText, string rowsPerPageText, bool showMore, string showMoreText, string title,
        string searchFilter, bool isBusy, bool deleteEnabled, SelectednessStatus selectedStatus, GridInstanceId gridInstanceId, GridRowHeight rowHeight, bool supportsCameraScanning,
        Guid controlId, string cancelText)
    {
        ShowMore = showMore;
        SelectionMode = gridSelectionMode;
        Title = title;
        InstanceId = gridInstanceId;
        SelectedStatus = selectedStatus;
        AllowAdd = allowAdd;
        AllowDelete = allowDelete;
        SearchText = searchText;
        RowsPerPageText = rowsPerPageText;
        AddText = addText;
        DeleteText = deleteText;
        SearchText = searchText;
        RowsPerPageText = rowsPerPageText;
        RowHeight = rowHeight;
        DeleteEnabled = deleteEnabled;
        BusyState = isBusy;
        SearchFilter = searchFilter;
        ItemControlId = controlId;
        IsReadOnly = isReadOnly;

        // Must be set before CalculateLayoutSize below, which returns early while the factory is
        // null.
        _layoutFactory = layoutFactory;
        // Set before the layout call because the available width subtracts one pixel per column,
        // and the header cells are built from these columns.
        _columns = columns;

        // The first time this is called, the size and layout calculations need to happen. Since the master view
        // might spawn a detail view inside the detail panel, triggering a recalculation (technically speaking),
        // this is not reliable, and we need to cache what size we last calculated for and just use it here if
        // it has not been triggered from the outside.
        if (_gridSizer.Get().TryGetValue(out var width))
        {
            await CalculateLayoutSize(width);
        }
        else
        {
            // On actual startup, cache isn't ready, so trigger calculation.
            await CalculateLayoutSize(_getWidth());
        }

        // Runs after the layout await, so header width delegates already have a layout to read.
        CreateHeaderAndRows(rows, sorting);
        RaisePropertyChanged(nameof(Rows));
        _presenter.OnStarted.Start();
    }

    /// <summary>
    /// Walks one page of rows in order and awaits each registration. For example, with 10 rows per
    /// page and page 2 it skips 20 rows and handles rows 20–29. It does nothing before rows exist;
    /// read-only rows are skipped inside TryRegisterDetailViewModel.
    /// </summary>
    public async Task SetupDetailViewModels(int rowsPerPage, int currentPage)
    {
        if (Rows == null) return;
        foreach (GridRowViewModel row in Rows.Skip(currentPage * rowsPerPage).Take(rowsPerPage))
        {
            await TryRegisterDetailViewModel(row.RowId, row.IsReadOnly);
        }
    }

    /// <summary>
    /// If not all the row view models are ready, there is *no* way to both tell how large they are (by some mechanical and non-async code) and
    /// allow them to be created asynchronously. Therefore, we need to wait until they are all ready, before we can display them.
    /// </summary>
    /// <param name="rowsPerPage"></param>
    /// <param name="currentPage"></param>
    public bool AreDetailViewModelsReady(int rowsPerPage, int currentPage)
    {
        // Uses the same page slice as SetupDetailViewModels. Read-only rows count as ready; any
        // other row needs a cached detail whose IsInitialized is true. The result is false while
        // Rows is null.
        return
            Rows != null && Rows.Skip(currentPage * rowsPerPage).Take(rowsPerPage).All(row =>
                row.IsReadOnly || (_detailViewModels.TryGetValue(row.RowId, out var d) && d.IsInitialized));
    }

    /// <summary>
    /// The factory receives the width minus the selection column (36 plus twice the side padding,
    /// when SelectionHeader is true) minus one pixel per column. For example, 800 pixels with 5
    /// columns and no selection column yields 795.
    /// </summary>
    public async ValueTask CalculateLayoutSize(int size)
    {
        bool same = _latestCalculated == size && _layout != null;
        if (same || _layoutFactory == null) return;
        // Recorded before the await, so the stored width already names the request in progress.
        _latestCalculated = size;

        var layout = await _layoutFactory.CreateLayout(
            _textMeasurerProvider.GetTextMeasurer(TextMeasurerContext.GridHeader, RowHeight),
            _textMeasurerProvider.GetTextMeasurer(TextMeasurerContext.GridBody, RowHeight),
            size - (SelectionHeader() ? 36 + GridSpacingHelper.SidePadding(RowHeight) * 2 : 0) - _columns.Count,
            _columnSizeLookup);

        _layout = layout;
    }

    /// <summary>
    /// Decides whether CalculateLayoutSize reserves room for a leading selection column.
    /// </summary>
    private bool SelectionHeader()
    {
        return SelectionMode != GridSelectionMode.None || AllowDelete;
    }

    public void Filter()
    {
        _presenter.OnChangeFilter.Start(SearchFilter);
    }

    /// <summary>
    /// Changes no state. Raising a change named after the method acts as a signal to the view;
    /// SelectAll, ValueChanged, UpdateSelectedness and UpdateRows use the same pattern.
    /// </summary>
    public void DeselectAll()
    {
        RaisePropertyChanged(nameof(DeselectAll));
    }

    public void SelectAll()
    {
        RaisePropertyChanged(nameof(SelectAll));
    }

    public void UpdateBusyness(bool busy)
    {
        BusyState = busy;
        RaisePropertyChanged(nameof(BusyState));
    }

    public void UpdateDeleteEnabledness(bool enabled)
    {
        DeleteEnabled = enabled;
        RaisePropertyChanged(nameof(DeleteEnabled));
    }

    public void UpdateMultiselectStatus(SelectednessStatus selectedStatus)
    {
        SelectedStatus = selectedStatus;
        RaisePropertyChanged(nameof(SelectedStatus));
    }

    /// <summary>
    /// Rebuilds the header as well as the rows from the stored columns, so sort markers follow the
    /// new sorting; the layout is not recalculated here.
    /// </summary>
    public void UpdateRows(IReadOnlyList<GridTableRow> rows, IMaybe<GridSorting> sorting, bool showMore, string showMoreText)
    {
        ShowMore = showMore;
        CreateHeaderAndRows(rows, sorting);
        RaisePropertyChanged(nameof(ShowMore));
        RaisePropertyChanged(nameof(UpdateRows));
    }

    private void CreateHeaderAndRows(IEnumerable<GridTableRow> rows, IMaybe<GridSorting> sorting)
    {
        // Each column's click action starts OnChangeSorting with that column's index.
        Header = CreateHeader(_columns, sorting, column => _presenter.OnChangeSorting.Start(column));
        Rows = [.. rows.Select(CreateRow)];
    }
    
    /// <summary>
    /// Uses a freshly generated row id, and the model does not go into the _detailViewModels cache.
    /// </summary>
    public void EditRow(IGridDetailPresenter presenter)
    {
        DetailViewModel =
            new GridDetailViewModel(new GridRowId(Guid.NewGuid()), presenter).ToSome();
        RaisePropertyChanged(nameof(DetailViewModel));
    }

    public void UpdateAllowAddEnabledness(bool enabled)
    {
        AllowAdd = enabled;
        RaisePropertyChanged(nameof(AllowAdd));
    }

    public void ValueChanged()
    {
        RaisePropertyChanged(nameof(ValueChanged));
    }

    public void UpdateSelectedness(GridRowId rowId)
    {
        RaisePropertyChanged(nameof(UpdateSelectedness));
    }

    public void Refresh()
    {
        _presenter.OnRefreshRows.Start();
    }

    public void DeleteRows()
    {
        _presenter.OnDeleteSelectedRows.Start();
    }

    public void AddRow()
    {
        _presenter.OnAddRow.Start();
    }

    /// <summary>
    /// Selects all when the status is None or at least one row is unselected; it deselects only
    /// when every row is selected. For example, with 3 rows of which 2 are selected, it starts
    /// OnSelectAllRows.
    /// </summary>
    public void ToggleSelectAll()
    {
        if (Rows is null) return;
        if (SelectedStatus == SelectednessStatus.None || Rows.Any(x => !x.IsSelected))
            _presenter.OnSelectAllRows.Start();
        else
            _presenter.OnDeselectAllRows.Start();
    }

    /// <summary>
    /// Handed to every row view model, so a row's checkbox or radio change reaches the presenter
    /// with that row's id.
    /// </summary>
    private void RowSelectionAction(GridRowId rowId, bool selected)
    {
        if (selected)
            _presenter.OnSelectRow.Start(rowId);
        else
            _presenter.OnDeselectRow.Start(rowId);
    }

    /// <summary>
    /// Builds the optional selection cell with column index -1 first, then one cell per column
    /// index 0..n-1. A row is read-only when the grid is read-only or the row itself is not
    /// editable.
    /// </summary>
    private GridRowViewModel CreateRow(GridTableRow row)
    {
        var selection = CreateSelectionCell(row);
        List<GridCellViewModel> cells = [];
        for (int i = 0; i < row.NumberOfColumns(); i++)
        {
            int index = i;
            cells.Add(new GridCellViewModel(row, index));
        }

        return new GridRowViewModel([.. selection, .. cells],
            row.RowId, row.IsSelected, RowSelectionAction, row.IsDeletable(), SelectionMode != GridSelectionMode.None,
            IsReadOnly || !row.IsEditable());
    }

    private GridHeaderCellViewModel CreateHeaderCell(GridTableColumn column, int index, IMaybe<GridSorting> sorting,
        Action clickAction)
    {
        // Only the column matching the sorting's index is marked as sorted; the direction flag is
        // taken from the sorting whatever the column.
        bool isSorted = sorting.SelectOrFalse(s => s.ColumnIndex == index);
        bool descending = sorting.SelectOrFalse(s => s.Descending);
        // The width is read lazily from _layout and is 0 until a layout exists.
        return new GridHeaderCellViewModel(column.Title(), () => _layout?.ColumnWidths[index] ?? 0, isSorted,
            descending, clickAction, true, column.ColumnType(), column.TextAlignment(), column.TextMode());
    }

    /// <summary>
    /// Selection header cells come first, matching the selection cell that CreateRow puts first in
    /// each row. The click closure captures i, so clicking the third column starts sorting with
    /// index 2.
    /// </summary>
    private GridHeaderRowViewModel CreateHeader(IEnumerable<GridTableColumn> columns, IMaybe<GridSorting> sorting,
        Action<int> clickAction)
    {
        var selection = CreateSelectionHeader();
        var header = columns.Select((col, i) => CreateHeaderCell(col, i, sorting, () => clickAction(i)));
        return new GridHeaderRowViewModel([.. selection, .. header]);
    }

    /// <summary>
    /// Yields at most one cell. Checkmarks, or None with delete allowed, give a DeleteRow header;
    /// Radiobuttons give a SelectRowRadio header. Its width equals the amount CalculateLayoutSize
    /// reserves for selection.
    /// </summary>
    private IEnumerable<GridHeaderCellViewModel> CreateSelectionHeader()
    {
        if (SelectionMode == GridSelectionMode.Checkmarks ||
            (SelectionMode == GridSelectionMode.None && AllowDelete))
            yield return new GridHeaderCellViewModel("Selection", () => 36 + GridSpacingHelper.SidePadding(RowHeight) * 2, false,
                false, () => { }, false, GridColumnType.DeleteRow, TextAlignment.Center,
                ColumnTextMode.None);

        if (SelectionMode == GridSelectionMode.Radiobuttons)
            yield return new GridHeaderCellViewModel("Selection", () => 36 + GridSpacingHelper.SidePadding(RowHeight) * 2, false,
                false, () => { }, false, GridColumnType.SelectRowRadio, TextAlignment.Center,
                ColumnTextMode.None);
    }

    private IEnumerable<GridCellViewModel> CreateSelectionCell(GridTableRow row)
    {
        // Reduces to: any selection mode other than None, or delete allowed.
        if (SelectionMode != GridSelectionMode.None || (SelectionMode == GridSelectionMode.None && AllowDelete))
            yield return new GridCellViewModel(row, -1);
    }

    public IMaybe<GridDetailViewModel> GetDetailViewModel(GridRowId rowId)
    {
        return
            _detailViewModels.TryGetValue(rowId, out GridDetailViewModel? retval)
                ? retval.ToSome()
                : None;
    }

    /// <summary>
    /// Keyed by row id and only ever added to within this class, so a row's detail survives
    /// UpdateRows as long as its id stays the same.
    /// </summary>
    private readonly ConcurrentDictionary<GridRowId, GridDetailViewModel> _detailViewModels = new();

    private async ValueTask TryRegisterDetailViewModel(GridRowId rowId, bool isReadOnly)
    {
        if (isReadOnly) return;
        // A row already cached is left alone, so repeated page setups do not create a second
        // presenter for it.
        if (_detailViewModels.TryGetValue(rowId, out var _)) return;

        IGridDetailPresenter presenter = await _presenter.CreateDetailPresenter(rowId);

        var model = new GridDetailViewModel(rowId, presenter)
        {
            ExtraInvokeOnChildCellModelUpdate = ExtraInvokeOnChildCellModelUpdate
        };
        // If another call added the same row during the await, TryAdd keeps the first model and
        // drops this one.
        _detailViewModels.TryAdd(rowId, model);
    }

    private void ExtraInvokeOnChildCellModelUpdate()
    {
        // The name is not a property of this class; it serves as a signal that a detail's cell
        // model changed.
        RaisePropertyChanged("CellViewModelUpdate");
    }
}
