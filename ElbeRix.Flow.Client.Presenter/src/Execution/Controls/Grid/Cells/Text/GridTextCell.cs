/*
 * Presenter of a text cell in a grid row's detail, which takes initialization and new string
 * values, and its view.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells.Text;

public interface IGridTextCellPresenter : IViewPresenter<IGridTextCellView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<string> OnChangeValue { get; }
}

public interface IGridTextCellView
{
    void Initialize(string title, string value);
}
