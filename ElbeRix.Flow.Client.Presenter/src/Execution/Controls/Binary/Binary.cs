/*
 * Two-option control: the view gets both option texts with their selected flags, and the
 * presenter's change action takes a bool.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Binary;

public interface IBinaryPresenter : IControlPresenter, IViewPresenter<IBinaryView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<bool> OnChangeSelectedState { get; }
}

public interface IBinaryView
{
    void Initialize(string optionOne, bool optionOneSelected, string optionTwo, bool optionTwoSelected);
}
