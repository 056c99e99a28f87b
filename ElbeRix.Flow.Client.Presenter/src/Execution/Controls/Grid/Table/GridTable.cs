/*
 * Contract between a grid's table presenter and its view. The view is set up once through
 * Initialize with columns, rows, sorting, a layout factory, the selection mode and texts, then
 * updated piecemeal through the narrower update and selection calls. User input goes back through
 * the presenter's actions: filter text, sorting, row selection by GridRowId, refresh, delete and
 * add. Opening a row's detail is asynchronous and yields that row's own detail presenter.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Version4Compatibility;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;

public interface IGridTablePresenter : IControlPresenter, IViewPresenter<IGridTableView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
    PresenterAction<string> OnChangeFilter { get; }
    PresenterAction<int> OnChangeSorting { get; }
    PresenterAction<GridRowId> OnSelectRow { get; }
    PresenterAction<GridRowId> OnDeselectRow { get; }
    PresenterAction OnSelectAllRows { get; }
    PresenterAction OnDeselectAllRows { get; }
    PresenterAction OnRefreshRows { get; }
    PresenterAction OnDeleteSelectedRows { get; }
    PresenterAction OnAddRow { get; }
    /// <summary>
    /// The returned task completes with the presenter for the given row's detail view.
    /// </summary>
    Task<IGridDetailPresenter> CreateDetailPresenter(GridRowId rowId);
}

public interface IGridTableView
{
    /// <summary>
    /// Carries the whole initial state in one call; deleteEnabled and selectedStatus have their own
    /// update methods below.
    /// </summary>
    void Initialize(IReadOnlyList<GridTableColumn> columns, IReadOnlyList<GridTableRow> rows, IMaybe<GridSorting> sorting, IGridLayoutFactory layoutFactory, GridSelectionMode gridSelectionMode, bool isReadOnly, bool allowAdd, bool allowDelete, string addText, string deleteText, string searchText, string rowsPerPageText, bool showMore, string showMoreText, string title, string searchFilter, bool isBusy, bool deleteEnabled, SelectednessStatus selectedStatus, GridInstanceId gridInstanceId, GridRowHeight rowHeight, bool supportsCameraScanning, Guid controlId, string cancelText);
    void DeselectAll();
    void SelectAll();
    void UpdateDeleteEnabledness(bool enabled);
    void UpdateMultiselectStatus(SelectednessStatus selectedStatus);
    /// <summary>
    /// Replaces the shown rows together with the sorting, whether more rows can be shown, and the
    /// text for that.
    /// </summary>
    void UpdateRows(IReadOnlyList<GridTableRow> rows, IMaybe<GridSorting> sorting, bool showMore, string showMoreText);
    void ValueChanged();
    /// <summary>
    /// Only the row id is passed; the view can read the current selection from
    /// GridTableRow.IsSelected, which asks each time it is called.
    /// </summary>
    void UpdateSelectedness(GridRowId rowId);
}

/// <summary>
/// What the presenter of a grid's table tells about it.
/// </summary>
public interface IGridTableQuerist;
