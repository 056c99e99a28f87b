/*
 * Presenter of a grid cell with no change action, and its view, which gets a title and a text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Computed;

public interface IGridStaticCellPresenter : IViewPresenter<IGridStaticCellView>
{
    PresenterAction OnInitialize { get; }
}

public interface IGridStaticCellView
{
    void Initialize(string title, string text);
}
