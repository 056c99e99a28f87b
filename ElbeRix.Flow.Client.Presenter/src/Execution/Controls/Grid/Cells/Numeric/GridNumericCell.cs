/*
 * Presenter of a numeric grid cell, which takes initialization and new nullable decimal values,
 * and its view.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Numeric;

public interface IGridNumericCellPresenter : IViewPresenter<IGridNumericCellView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<decimal?> OnChangeValue { get; }
}

public interface IGridNumericCellView
{
    void Initialize(string title, decimal? value);
}
