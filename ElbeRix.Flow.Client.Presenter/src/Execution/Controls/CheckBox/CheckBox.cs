/*
 * Check box control: the view gets a prompt and its checked state, and the presenter's change
 * action takes the new state.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.CheckBox;

public interface ICheckBoxPresenter : IControlPresenter, IViewPresenter<ICheckBoxView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<bool> OnChangeCheckedState { get; }
}

public interface ICheckBoxView
{
    void Initialize(string prompt, bool isChecked);
}
