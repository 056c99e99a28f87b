/*
 * Presenter of an inline list selection category, which acts on initialization and toggles; its
 * view declares no members.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Inline;

public interface IListSelectionInlineCategoryPresenter : IControlPresenter, IViewPresenter<IListSelectionInlineCategoryView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnToggle { get; }
}

public interface IListSelectionInlineCategoryView
{
}
