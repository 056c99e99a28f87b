/*
 * Several step buttons shown together: the presenter's click action takes an int, and the view
 * declares no methods.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

public interface ICombinedUserStepButtonsPresenter : IControlPresenter, IViewPresenter<ICombinedUserStepButtonsView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<int> OnClicked { get; }
}

public interface ICombinedUserStepButtonsView
{
}
