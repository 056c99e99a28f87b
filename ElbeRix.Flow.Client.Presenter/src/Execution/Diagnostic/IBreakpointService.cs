namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// The break points of a diagnostic run.
/// </summary>
public interface IBreakpointService;
