/*
 * Declares a user step button's contracts. The view gets text, enabled and default flags and a
 * colour, then only changes to whether it is enabled. Clicks go to the presenter.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

public interface IUserStepButtonPresenter : IControlPresenter, IViewPresenter<IUserStepButtonView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnClicked { get; }
}

public interface IUserStepButtonView
{
    void Initialize(string text, bool isEnabled, bool isDefault, ColorCode buttonColorCode);
    void UpdateEnabledness(bool enabled);
}
