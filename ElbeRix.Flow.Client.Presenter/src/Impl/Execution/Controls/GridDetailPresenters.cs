using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Checkbox;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Computed;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Numeric;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Text;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.ValueList;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// One row of a grid, edited cell by cell: each cell writes the grid's variable as it changes (and
/// <c>changed</c> tells the table). Accepting closes the row view; deleting removes the row, then
/// closes it; either way <c>rowsChanged</c> shows the table's rows again.
/// </summary>
public sealed class GridDetailPresenter : IGridDetailPresenter
{
    private readonly EnrolledView<IGridDetailView> _view;

    public GridDetailPresenter(GridContent content, GridRowId rowId, bool isNew, string title, ColorCode buttonColor, Func<Task> changed,
        Func<Task> rowsChanged, IUIThreadRunner uiThreadRunner, PresenterActionFactory actions)
    {
        _view = new EnrolledView<IGridDetailView>(uiThreadRunner);
        OnInitialize = actions.Create(() =>
        {
            IReadOnlyList<IGridCellSelector> cells = [.. content.Columns.Select(column => Cell(new GridCell(content, rowId, column, changed, uiThreadRunner, actions)))];
            return _view.Show(view => view.Initialize(cells, isNew, title, hasPrevious: false, hasNext: false, isDeletable: true, isBusy: false, buttonColor));
        });
        OnAccept = actions.Create(async () =>
        {
            await rowsChanged();
            await _view.Show(view => view.Close());
        });
        OnDelete = actions.Create(async () =>
        {
            content.Delete([rowId]);
            await rowsChanged();
            await _view.Show(view => view.Close());
        });
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction OnAccept { get; }
    public PresenterAction OnDelete { get; }

    public Unenroller Enrol(IGridDetailView view) => _view.Enrol(view, _ => { });

    private static IGridCellSelector Cell(GridCell cell) => cell.Column.Kind switch
    {
        GridCellKind.Numeric => new GridNumericCellPresenter(cell),
        GridCellKind.CheckBox => new GridCheckboxCellPresenter(cell),
        GridCellKind.ValueList => new GridValueListCellPresenter(cell),
        GridCellKind.Static => new GridStaticCellPresenter(cell),
        _ => new GridTextCellPresenter(cell),
    };
}

/// <summary>
/// A cell of a grid's row: its column's field of the row, written back through the grid's content.
/// </summary>
public sealed record GridCell(GridContent Content, GridRowId RowId, GridColumn Column, Func<Task> Changed, IUIThreadRunner UiThreadRunner, PresenterActionFactory Actions)
{
    public string Title => Column.Name;

    public Value Value => Content.Cell(RowId, Column);

    public PresenterAction<T> Writes<T>(Func<T, Value> value) => Actions.Create<T>(input =>
    {
        Content.SetCell(RowId, Column, value(input));
        return Changed();
    });
}

/// <summary>
/// The base of the cell presenters: the view is enrolled, then initialised by <see cref="OnInitialize"/>.
/// </summary>
public abstract class GridCellPresenter<TView> : IGridCellSelector where TView : class
{
    protected GridCellPresenter(GridCell cell)
    {
        Cell = cell;
        View = new EnrolledView<TView>(cell.UiThreadRunner);
        OnInitialize = cell.Actions.Create(() => View.Show(Initialize));
    }

    public PresenterAction OnInitialize { get; }

    protected GridCell Cell { get; }

    protected EnrolledView<TView> View { get; }

    public Unenroller Enrol(TView view) => View.Enrol(view, _ => { });

    public abstract T Select<T>(IGridCellMapper<T> mapper);

    protected abstract void Initialize(TView view);
}

/// <summary>
/// A text cell; nothing typed is null.
/// </summary>
public sealed class GridTextCellPresenter(GridCell cell) : GridCellPresenter<IGridTextCellView>(cell), IGridTextCellPresenter
{
    public PresenterAction<string> OnChangeValue { get; } = cell.Writes<string>(ValueTexts.Typed);

    public override T Select<T>(IGridCellMapper<T> mapper) => mapper.TextCell(this);

    protected override void Initialize(IGridTextCellView view) => view.Initialize(Cell.Title, ValueTexts.Of(Cell.Value));
}

/// <summary>
/// A number cell; no number is null.
/// </summary>
public sealed class GridNumericCellPresenter(GridCell cell) : GridCellPresenter<IGridNumericCellView>(cell), IGridNumericCellPresenter
{
    public PresenterAction<decimal?> OnChangeValue { get; } =
        cell.Writes<decimal?>(number => number is { } value ? ValueFactory.Instance.Number(value) : ValueFactory.Instance.Null());

    public override T Select<T>(IGridCellMapper<T> mapper) => mapper.NumericCell(this);

    protected override void Initialize(IGridNumericCellView view) => view.Initialize(Cell.Title, Cell.Value.IsNumber(out var number) ? number : null);
}

public sealed class GridCheckboxCellPresenter(GridCell cell) : GridCellPresenter<IGridCheckboxCellView>(cell), IGridCheckboxCellPresenter
{
    public PresenterAction<bool> OnChangeValue { get; } = cell.Writes<bool>(ValueFactory.Instance.Boolean);

    public override T Select<T>(IGridCellMapper<T> mapper) => mapper.CheckBoxCell(this);

    protected override void Initialize(IGridCheckboxCellView view) => view.Initialize(Cell.Title, Cell.Value.IsBoolean(out var isChecked) && isChecked);
}

/// <summary>
/// A cell that takes one of its column's choices as its text.
/// </summary>
public sealed class GridValueListCellPresenter(GridCell cell) : GridCellPresenter<IGridValueListCellView>(cell), IGridValueListCellPresenter
{
    public PresenterAction<int> OnSelectedIndex { get; } = cell.Writes<int>(index => ValueFactory.Instance.Text(cell.Column.Choices[index]));

    public override T Select<T>(IGridCellMapper<T> mapper) => mapper.ValueListCell(this);

    protected override void Initialize(IGridValueListCellView view)
    {
        var choices = Cell.Column.Choices;
        view.Initialize(Cell.Title, choices, choices.ToList().IndexOf(ValueTexts.Of(Cell.Value)));
    }
}

/// <summary>
/// A cell whose value the grid shows but does not edit (a date, a record, a list).
/// </summary>
public sealed class GridStaticCellPresenter(GridCell cell) : GridCellPresenter<IGridStaticCellView>(cell), IGridStaticCellPresenter
{
    public override T Select<T>(IGridCellMapper<T> mapper) => mapper.StaticCell(this);

    protected override void Initialize(IGridStaticCellView view) => view.Initialize(Cell.Title, ValueTexts.Of(Cell.Value));
}
