/*
 * Lets code handle each kind of grid detail cell without type checks: a selector passes its cell's
 * presenter to the matching mapper method and returns that method's result.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Checkbox;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Numeric;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Computed;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Text;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.ValueList;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells;

/// <summary>
/// One cell of a grid row's detail, handed to the mapper method for its kind.
/// </summary>
public interface IGridCellSelector
{
    T Select<T>(IGridCellMapper<T> mapper);
}

/// <summary>
/// Because the mapper is covariant in T, a mapper that yields a derived type can serve where one
/// for a base type is expected.
/// </summary>
public interface IGridCellMapper<out T>
{
    T CheckBoxCell(IGridCheckboxCellPresenter presenter);
    T NumericCell(IGridNumericCellPresenter presenter);
    T StaticCell(IGridStaticCellPresenter presenter);
    T TextCell(IGridTextCellPresenter presenter);
    T ValueListCell(IGridValueListCellPresenter presenter);
}
