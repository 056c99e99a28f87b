using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// The diagnostic panel's presenter as the execution view is given it; the implementation
/// derives from it.
/// </summary>
public abstract class DiagnosticPanelViewPresenter : IDiagnosticPanelPresenter
{
    public abstract Unenroller Enrol(IDiagnosticPanelView view);
    public abstract PresenterAction OnInitialize { get; }
    public abstract PresenterAction<DiagnosticVariable> GetNameOf { get; }
    public abstract PresenterAction<SimpleVariable> GetValueOf { get; }
    public abstract PresenterAction<DiagnosticVariable> GetScriptValueOf { get; }
    public abstract PresenterAction<DiagnosticLog> GetLogText { get; }
    public abstract PresenterAction GetTextOfAllValues { get; }
    public abstract PresenterAction<VariablePath> PinVariable { get; }
    public abstract PresenterAction<VariablePath> UnpinVariable { get; }
    public abstract PresenterAction<bool> SetUserTracing { get; }
    public abstract PresenterAction<bool> SetStepTracing { get; }
    public abstract PresenterAction<bool> SetHttpTracing { get; }
    public abstract PresenterAction ClearLogs { get; }

    /// <summary>
    /// Shows the panel anew for where the job rests now.
    /// </summary>
    public abstract Task Refresh();
}
