/*
 * Declares the contracts for an errand shown inline. The presenter handles initializing, opening
 * and removing it. The view interface declares no members.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.InlineErrand;

public interface ISubTaskInlineErrandPresenter : IControlPresenter, IViewPresenter<ISubTaskInlineErrandView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnOpen { get; }
    PresenterAction OnRemove { get; }
}

public interface ISubTaskInlineErrandView
{
}
