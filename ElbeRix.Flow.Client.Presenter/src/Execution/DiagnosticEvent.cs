namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// The step event a diagnostic session halted at.
/// </summary>
public record DiagnosticEvent(string StepName, string Description);
