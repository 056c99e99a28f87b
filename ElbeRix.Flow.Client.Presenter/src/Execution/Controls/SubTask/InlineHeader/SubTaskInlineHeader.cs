/*
 * Declares an inline sub-task header's contracts: the presenter offers only initialization, and
 * the view interface declares no members.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.InlineHeader;

public interface ISubTaskInlineHeaderPresenter : IControlPresenter, IViewPresenter<ISubTaskInlineHeaderView>
{
    PresenterAction OnInitialize { get; }
}

public interface ISubTaskInlineHeaderView
{
}
