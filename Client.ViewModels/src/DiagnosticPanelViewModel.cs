/*
 * Backs the diagnostic panel. User requests such as copying names, values or logs, pinning
 * variables, toggling tracing and clearing logs are forwarded as presenter actions. OnStart,
 * Refresh, the toggle callbacks, OnClearLogs and OnExport store the state they are given and raise
 * notifications or the clipboard event. The constructor enrols with the presenter and then starts
 * its initialize action, so IsLoading stays true until OnStart runs.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

namespace Client.ViewModels;

public class DiagnosticPanelViewModel : ViewModel, IDiagnosticPanelView
{
    private readonly IDiagnosticPanelPresenter _presenter;

    public DiagnosticPanelViewModel(IDiagnosticPanelPresenter presenter, IDiagnosticPanelStrings diagnosticPanelStrings)
    {
        _presenter = presenter;
        DiagnosticPanelStrings = diagnosticPanelStrings;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public void CopyName(DiagnosticVariable variable)
    {
        _presenter.GetNameOf.Start(variable);
    }

    public void CopyValue(DiagnosticVariable variable)
    {
        // Only a SimpleVariable is passed on; any other kind of variable makes this call do
        // nothing.
        if (variable is SimpleVariable simple)
        {
            _presenter.GetValueOf.Start(simple);
        }
    }

    public void CopyFlowScript(DiagnosticVariable variable)
    {
        _presenter.GetScriptValueOf.Start(variable);
    }

    public void CopyLog(DiagnosticLog log)
    {
        _presenter.GetLogText.Start(log);
    }

    public void ExportAllValues()
    {
        _presenter.GetTextOfAllValues.Start();
    }

    public void PinVariable(VariablePath path)
    {
        _presenter.PinVariable.Start(path);
    }

    public void UnpinVariable(VariablePath path)
    {
        _presenter.UnpinVariable.Start(path);
    }

    public void SetUserLogging(bool shouldTrace)
    {
        // IsTracingUser is not changed here; only OnStart and OnTraceUserToggle assign it.
        _presenter.SetUserTracing.Start(shouldTrace);
    }

    public void SetStepLogging(bool shouldTrace)
    {
        _presenter.SetStepTracing.Start(shouldTrace);
    }

    public void SetHttpLogging(bool shouldTrace)
    {
        _presenter.SetHttpTracing.Start(shouldTrace);
    }

    public void ClearLogs()
    {
        _presenter.ClearLogs.Start();
    }

    public event EventHandler<ExportDataToClipboardEventArgs>? ExportDataToClipboard;

    public IDiagnosticPanelStrings DiagnosticPanelStrings { get; }
    public IFlowScriptEvaluatorPresenter? ImmediatePresenter { get; private set; }

    /// <summary>
    /// True until OnStart runs, which is the only place that clears it.
    /// </summary>
    public bool IsLoading { get; private set; } = true;
    public bool IsTracingUser { get; private set; }
    public bool IsTracingStep { get; private set; }
    public bool IsTracingHttp { get; private set; }

    public string StepPath { get; private set; } = string.Empty;
    public IReadOnlyCollection<DiagnosticVariable> Variables { get; private set; } = Array.Empty<DiagnosticVariable>();
    public HashSet<VariablePath> PinnedVariables { get; private set; } = new();
    /// <summary>
    /// Null until OnStart or Refresh supplies logs, which may themselves be null; OnClearLogs sets
    /// an empty list instead.
    /// </summary>
    public List<DiagnosticLog>? Logs { get; private set; }

    public void OnStart(string stepPath, IReadOnlyCollection<DiagnosticVariable> rootVariables,
        HashSet<VariablePath> pinnedVariables,
        List<DiagnosticLog>? logs, bool isTracingUser, bool isTracingStep, bool isTracingHttp,
        IFlowScriptEvaluatorPresenter presenter)
    {
        IsLoading = false;

        StepPath = stepPath;
        Variables = rootVariables;

        PinnedVariables = pinnedVariables;
        Logs = logs;

        IsTracingUser = isTracingUser;
        IsTracingStep = isTracingStep;
        IsTracingHttp = isTracingHttp;

        ImmediatePresenter = presenter;

        // One notification, named after the method rather than a property, follows all the
        // assignments, so listeners see the whole new state at once.
        RaisePropertyChanged(nameof(OnStart));
    }

    /// <summary>
    /// Replaces the step, variables, logs and evaluator presenter but keeps the pinned variables
    /// and tracing flags set by OnStart.
    /// </summary>
    public void Refresh(string stepPath, IReadOnlyCollection<DiagnosticVariable> variables,
        List<DiagnosticLog>? logs, IFlowScriptEvaluatorPresenter presenter)
    {
        StepPath = stepPath;
        Variables = variables;
        Logs = logs;
        ImmediatePresenter = presenter;

        RaisePropertyChanged(nameof(Refresh));
    }

    public void OnExport(string text)
    {
        // The text is only passed on; copying it to the clipboard is left to subscribers.
        ExportDataToClipboard?.Invoke(this, new ExportDataToClipboardEventArgs(text));
    }

    public void OnTraceUserToggle(bool isTracing)
    {
        IsTracingUser = isTracing;
        RaisePropertyChanged(nameof(OnTraceUserToggle));
    }

    public void OnTraceHttpToggle(bool isTracing)
    {
        IsTracingHttp = isTracing;
        RaisePropertyChanged(nameof(OnTraceHttpToggle));
    }

    public void OnTraceStepToggle(bool isTracing)
    {
        IsTracingStep = isTracing;
        RaisePropertyChanged(nameof(OnTraceStepToggle));
    }

    public void OnClearLogs()
    {
        Logs = new();
        RaisePropertyChanged(nameof(OnClearLogs));
    }
}
