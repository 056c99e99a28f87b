namespace ElbeRix.Flow.Client.Presenter.Diagnostic;

/// <summary>
/// Whether diagnostic runs are allowed.
/// </summary>
public interface IDiagnosticEnabledChecker;
