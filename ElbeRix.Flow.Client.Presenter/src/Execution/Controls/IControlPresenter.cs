namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// The presenter of one control of a user step; the step is told which of them has focus.
/// </summary>
public interface IControlPresenter
{
}
