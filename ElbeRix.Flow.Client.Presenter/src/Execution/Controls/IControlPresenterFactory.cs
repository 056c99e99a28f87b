namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// Makes the presenter of each control of a step.
/// </summary>
public interface IControlPresenterFactory;
