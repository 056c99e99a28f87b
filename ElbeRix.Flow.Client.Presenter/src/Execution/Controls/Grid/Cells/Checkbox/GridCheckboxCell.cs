/*
 * Presenter of a checkbox cell in a grid row's detail, which takes initialization and new checked
 * values; unlike control presenters, it is not an IControlPresenter.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Checkbox;

public interface IGridCheckboxCellPresenter : IViewPresenter<IGridCheckboxCellView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<bool> OnChangeValue { get; }
}

public interface IGridCheckboxCellView
{
    void Initialize(string title, bool isChecked);
}
