using System.Security.Cryptography;
using System.Text;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Flow.Client.Presenter.Version4Compatibility;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A grid shown as a table: its variable's records as rows, edited in place through a detail
/// presenter per row, rows added (opened in the row view through <c>openRow</c>; cancelling the new
/// row deletes it) and the selected rows deleted. The rows shown are those whose texts hold the
/// filter, sorted by the column chosen last (again: the other way round). Rows are selected with
/// check marks: select all selects the rows shown, the header tells whether none, some or all of
/// them are selected, and delete is enabled while any is.
/// </summary>
public sealed class GridTablePresenter : ControlPresenter<IGridTableView>, IGridTablePresenter, IGridTableQuerist
{
    private readonly GridContent _content;
    private readonly IGridStrings _strings;
    private readonly ColorCode _buttonColor;
    private readonly GridInstanceId _instanceId = new(Guid.NewGuid());
    private string _filter = "";
    private IMaybe<GridSorting> _sorting = Actually.No<GridSorting>();

    public GridTablePresenter(ControlContext context, IGridStrings strings, ColorCode buttonColor,
        Action<GridInstanceId, GridRowId, IGridDetailPresenter> openRow) : base(context)
    {
        _strings = strings;
        _buttonColor = buttonColor;
        _content = new GridContent(Value, context.Item.Options, value => Value = value);
        OnStarted = context.Actions.Create(() => Task.CompletedTask);
        OnChangeFilter = context.Actions.Create<string>(filter =>
        {
            _filter = filter.Trim();
            return ShowRows();
        });
        OnChangeSorting = context.Actions.Create<int>(column =>
        {
            _sorting = new GridSorting(column, _sorting.SelectOrFalse(sorting => sorting.ColumnIndex == column && !sorting.Descending)).ToSome();
            return ShowRows();
        });
        OnSelectRow = context.Actions.Create<GridRowId>(rowId => Select([rowId], true, view => view.UpdateSelectedness(rowId)));
        OnDeselectRow = context.Actions.Create<GridRowId>(rowId => Select([rowId], false, view => view.UpdateSelectedness(rowId)));
        OnSelectAllRows = context.Actions.Create(() => Select(ShownRowIds(), true, view => view.SelectAll()));
        OnDeselectAllRows = context.Actions.Create(() => Select(ShownRowIds(), false, view => view.DeselectAll()));
        OnRefreshRows = context.Actions.Create(ShowRows);
        OnDeleteSelectedRows = context.Actions.Create(() =>
        {
            _content.Delete([.. ShownRowIds().Where(_content.IsSelected)]);
            return ShowRows();
        });
        OnAddRow = context.Actions.Create(() =>
        {
            // The table shows the new row once its detail is accepted: a row shown first keeps the cells it was shown with.
            var rowId = _content.Add();
            openRow(_instanceId, rowId, DetailOf(rowId, isNew: true));
            return Task.CompletedTask;
        });
    }

    public PresenterAction OnStarted { get; }
    public PresenterAction<string> OnChangeFilter { get; }
    public PresenterAction<int> OnChangeSorting { get; }
    public PresenterAction<GridRowId> OnSelectRow { get; }
    public PresenterAction<GridRowId> OnDeselectRow { get; }
    public PresenterAction OnSelectAllRows { get; }
    public PresenterAction OnDeselectAllRows { get; }
    public PresenterAction OnRefreshRows { get; }
    public PresenterAction OnDeleteSelectedRows { get; }
    public PresenterAction OnAddRow { get; }

    public Task<IGridDetailPresenter> CreateDetailPresenter(GridRowId rowId) => Task.FromResult<IGridDetailPresenter>(DetailOf(rowId, isNew: false));

    public override T Select<T>(IControlMapper<T> mapper) => mapper.GridTable(this);

    protected override void Initialize(IGridTableView view)
    {
        var columns = _content.Columns;
        view.Initialize(
            [.. columns.Select(column => new GridTableColumn(column.Name, GridColumnType.Text, AlignmentOf(column), ColumnTextMode.None))],
            Rows(), _sorting, new GridLayoutFactory(columns, () => [.. Rows().Select(row => Enumerable.Range(0, row.NumberOfColumns()).Select(row.Value).ToList())]),
            GridSelectionMode.Checkmarks, isReadOnly: false, allowAdd: columns.Count > 0, allowDelete: true, _strings.AddText, _strings.DeleteRow,
            _strings.Search, _strings.RowsPerPage, showMore: false, showMoreText: "", Label, _filter, isBusy: false, DeleteEnabled(), Selectedness(),
            _instanceId, GridRowHeight.Medium, supportsCameraScanning: false, ControlId(), _strings.Cancel);
    }

    private GridDetailPresenter DetailOf(GridRowId rowId, bool isNew) =>
        new(_content, rowId, isNew, Label, _buttonColor, () => View.Show(view => view.ValueChanged()), ShowRows, Context.UiThreadRunner, Context.Actions);

    private Task Select(IReadOnlyCollection<GridRowId> rowIds, bool selected, Action<IGridTableView> tell)
    {
        _content.Select(rowIds, selected);
        var (selectedness, deleteEnabled) = (Selectedness(), DeleteEnabled());
        return View.Show(view =>
        {
            tell(view);
            view.UpdateMultiselectStatus(selectedness);
            view.UpdateDeleteEnabledness(deleteEnabled);
        });
    }

    private Task ShowRows()
    {
        var (rows, sorting, selectedness, deleteEnabled) = (Rows(), _sorting, Selectedness(), DeleteEnabled());
        return View.Show(view =>
        {
            view.UpdateRows(rows, sorting, showMore: false, showMoreText: "");
            view.UpdateMultiselectStatus(selectedness);
            view.UpdateDeleteEnabledness(deleteEnabled);
        });
    }

    private IReadOnlyList<GridTableRow> Rows()
    {
        var columns = _content.Columns;
        var rows = _content.RowIds.Select(rowId => (rowId, texts: columns.Select(column => ValueTexts.Of(_content.Cell(rowId, column))).ToList()))
            .Where(row => _filter.Length == 0 || row.texts.Any(text => text.Contains(_filter, StringComparison.CurrentCultureIgnoreCase)));
        if (_sorting.TryGetValue(out var sorting) && sorting.ColumnIndex < columns.Count)
        {
            var column = columns[sorting.ColumnIndex];
            rows = sorting.Descending
                ? rows.OrderByDescending(row => _content.Cell(row.rowId, column), ValueOrder.Instance)
                : rows.OrderBy(row => _content.Cell(row.rowId, column), ValueOrder.Instance);
        }
        return [.. rows.Select(row => new GridTableRow(row.rowId, () => _content.IsSelected(row.rowId), row.texts, Actually.No<ColorCode>(),
            [.. row.texts.Select(_ => Actually.No<ColorCode>())], isDeletable: true, isEditable: true))];
    }

    private IReadOnlyList<GridRowId> ShownRowIds() => [.. Rows().Select(row => row.RowId)];

    private SelectednessStatus Selectedness()
    {
        var shown = ShownRowIds();
        var selected = shown.Count(_content.IsSelected);
        return selected == 0 ? SelectednessStatus.None : selected == shown.Count ? SelectednessStatus.All : SelectednessStatus.Some;
    }

    private bool DeleteEnabled() => ShownRowIds().Any(_content.IsSelected);

    /// <summary>
    /// The same grid keeps its id from one execution to the next, so its rows per page are kept for it.
    /// </summary>
    private Guid ControlId() => new(MD5.HashData(Encoding.UTF8.GetBytes($"{Label}\n{Context.Item.Control.Variable}")));

    private static TextAlignment AlignmentOf(GridColumn column) => column.Kind switch
    {
        GridCellKind.Numeric => TextAlignment.Right,
        GridCellKind.CheckBox => TextAlignment.Center,
        _ => TextAlignment.Left,
    };

    /// <summary>
    /// Sorts a column's values: nulls first, numbers and dates by their order, others by their texts.
    /// </summary>
    private sealed class ValueOrder : IComparer<Value>
    {
        public static readonly ValueOrder Instance = new();

        public int Compare(Value? x, Value? y) =>
            x!.IsNull() || y!.IsNull() ? y!.IsNull().CompareTo(x.IsNull())
            : x.IsNumber(out var a) && y.IsNumber(out var b) ? a.CompareTo(b)
            : x.IsDateTime(out var c) && y.IsDateTime(out var d) ? c.CompareTo(d)
            : string.Compare(ValueTexts.Of(x), ValueTexts.Of(y), StringComparison.CurrentCultureIgnoreCase);
    }
}

/// <summary>
/// Lays a grid's columns out: each as wide as its widest title or text, at least its size's smallest
/// width (numbers and check boxes small, others medium); the width left over is shared out evenly.
/// </summary>
public sealed class GridLayoutFactory(IReadOnlyList<GridColumn> columns, Func<IReadOnlyList<IReadOnlyList<string>>> rows) : IGridLayoutFactory
{
    public async Task<GridTableLayout> CreateLayout(ITextMeasurer headerMeasurer, ITextMeasurer bodyMeasurer, int width, IColumnSizeLookup columnSizeLookup)
    {
        var texts = rows();
        var titles = await headerMeasurer.MeasureWidths(Enumerable.Range(0, columns.Count).ToDictionary(index => index, index => new List<string> { columns[index].Name }));
        var bodies = await bodyMeasurer.MeasureWidths(Enumerable.Range(0, columns.Count).ToDictionary(index => index, index => texts.Select(row => row[index]).ToList()));
        var widths = columns.Select((column, index) => Math.Max(Math.Max(titles.GetValueOrDefault(index), bodies.GetValueOrDefault(index)),
            columnSizeLookup.SizeFor(column.Kind is GridCellKind.Numeric or GridCellKind.CheckBox ? ColumnSizeMode.Small : ColumnSizeMode.Medium))).ToArray();
        var left = width - widths.Sum();
        if (left > 0 && widths.Length > 0)
            widths = [.. widths.Select(columnWidth => columnWidth + left / widths.Length)];
        return new GridTableLayout(widths);
    }
}
