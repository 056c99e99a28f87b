/*
 * Declares the diagnostic panel's contracts. The view asks the presenter for texts to copy, pins
 * and unpins variable paths, switches the user, step and HTTP traces, and clears logs. The
 * presenter answers through the view's callbacks.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

public interface IDiagnosticPanelPresenter : IViewPresenter<IDiagnosticPanelView>
{
    PresenterAction OnInitialize { get; }
    /// <summary>
    /// Each Get action returns nothing itself; in DiagnosticPanelViewPresenter the text reaches the
    /// view through OnExport.
    /// </summary>
    PresenterAction<DiagnosticVariable> GetNameOf { get; }
    PresenterAction<SimpleVariable> GetValueOf { get; }
    PresenterAction<DiagnosticVariable> GetScriptValueOf { get; }
    PresenterAction<DiagnosticLog> GetLogText { get; }
    PresenterAction GetTextOfAllValues { get; }
    PresenterAction<VariablePath> PinVariable { get; }
    PresenterAction<VariablePath> UnpinVariable { get; }
    PresenterAction<bool> SetUserTracing { get; }
    PresenterAction<bool> SetStepTracing { get; }
    PresenterAction<bool> SetHttpTracing { get; }
    PresenterAction ClearLogs { get; }
}

public interface IDiagnosticPanelView
{
    /// <summary>
    /// In DiagnosticPanelViewPresenter, only OnStart carries the pinned paths and the three tracing
    /// switches; Refresh sends the step path, variables, logs and evaluator without them.
    /// </summary>
    void OnStart(string stepPath, IReadOnlyCollection<DiagnosticVariable> rootVariables, HashSet<VariablePath> pinnedVariables, List<DiagnosticLog>? logs, bool isTracingUser, bool isTracingStep, bool isTracingHttp, IFlowScriptEvaluatorPresenter presenter);
    void Refresh(string stepPath, IReadOnlyCollection<DiagnosticVariable> variables, List<DiagnosticLog>? logs, IFlowScriptEvaluatorPresenter presenter);
    void OnExport(string text);
    void OnTraceUserToggle(bool isTracing);
    void OnTraceHttpToggle(bool isTracing);
    void OnTraceStepToggle(bool isTracing);
    void OnClearLogs();
}
