/*
 * Presenter of an inline list selection item, which acts on initialization and toggles; its view
 * interface declares no methods.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Inline;

public interface IListSelectionInlineItemPresenter : IControlPresenter, IViewPresenter<IListSelectionInlineItemView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnToggle { get; }
}

public interface IListSelectionInlineItemView
{
}
