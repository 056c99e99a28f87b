/*
 * Presenter of a grid cell that chooses from a list and reports the chosen index, and its view,
 * which gets the items and the selected index.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.ValueList;

public interface IGridValueListCellPresenter : IViewPresenter<IGridValueListCellView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<int> OnSelectedIndex { get; }
}

public interface IGridValueListCellView
{
    void Initialize(string title, IReadOnlyList<string> items, int selectedIndex);
}
