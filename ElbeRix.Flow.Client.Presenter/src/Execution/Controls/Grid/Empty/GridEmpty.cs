/*
 * Presenter and view of an empty grid; the view gets a text, an add text and whether adding is
 * allowed.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Empty;

public interface IGridEmptyPresenter : IControlPresenter, IViewPresenter<IGridEmptyView>
{
    PresenterAction OnInitialize { get; }
}

public interface IGridEmptyView
{
    void Initialize(string text, string addText, bool allowAdd);
}
