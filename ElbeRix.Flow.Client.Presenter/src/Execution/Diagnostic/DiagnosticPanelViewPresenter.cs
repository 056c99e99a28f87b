/*
 * Drives one job's diagnostic panel. The constructor wires every presenter action. Each action
 * changes the job's logger or the client state, shows the enrolled view data computed from the job
 * at that moment, or does both. Variables come from the same step environment the evaluator uses,
 * sorted by name ignoring case. The step path walks up the parent jobs. Log entries from the app
 * logger become panel logs, and the JSON messages of user and HTTP entries are parsed. Refresh
 * resends path, variables and logs but not the pins or tracing switches.
 */
using System.Text.Json.Nodes;
using Client.Core;
using Client.Core.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// A job's diagnostic panel: the variables its current step sees, the pinned ones (kept per app in the client
/// state), the trace of its app logger with its three switches, the values copied out as text, and the evaluator.
/// </summary>
public class DiagnosticPanelViewPresenter : IDiagnosticPanelPresenter
{
    private readonly Job _job;
    private readonly IDiagnosticPanelStrings _strings;
    private readonly IClientStateReader _clientStateReader;
    /// <summary>
    /// Every view call in this class goes through _view.Show; the view is built with the UI thread
    /// runner.
    /// </summary>
    private readonly EnrolledView<IDiagnosticPanelView> _view;
    /// <summary>
    /// Made for this same job and passed to the view in OnStart and Refresh, so the panel's
    /// evaluator works on this job's variables.
    /// </summary>
    private readonly IFlowScriptEvaluatorPresenter _evaluator;

    public DiagnosticPanelViewPresenter(Job job, IDiagnosticPanelStrings strings, IClientStateReader clientStateReader,
        IClientStateContainer clientStateContainer, IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _job = job;
        _strings = strings;
        _clientStateReader = clientStateReader;
        _view = new EnrolledView<IDiagnosticPanelView>(uiThreadRunner);
        _evaluator = new FlowScriptEvaluatorPresenter(job, uiThreadRunner, presenterActionFactory);
        // Captured once for the tracing and clearing actions, while Logs() reads _job.AppLogger
        // again on each call.
        var logger = job.AppLogger;

        // Builds an action that turns its argument into text and hands that to the view's
        // OnExport; the Get actions below differ only in that text.
        PresenterAction<T> Export<T>(Func<T, string> text) => presenterActionFactory.Create<T>(argument => _view.Show(view => view.OnExport(text(argument))));
        // Switches the logger first, then tells the view the new state, so the view's toggle
        // follows the logger's switch.
        PresenterAction<bool> Tracing(Action enable, Action disable, Action<IDiagnosticPanelView, bool> toggled) =>
            presenterActionFactory.Create<bool>(isTracing =>
            {
                (isTracing ? enable : disable)();
                return _view.Show(view => toggled(view, isTracing));
            });

        // Pins are read from client state only here, so a pin or unpin reaches the view on the
        // next OnStart.
        OnInitialize = presenterActionFactory.Create(() => _view.Show(view => view.OnStart(StepPath(), Variables(), PinnedVariables(), Logs(),
            logger.IsLoggingUserMessage, logger.IsLoggingSteps, logger.IsLoggingHttp, _evaluator)));
        GetNameOf = Export<DiagnosticVariable>(variable => variable.VariablePath.GetPathAsString());
        GetValueOf = Export<SimpleVariable>(variable => variable.Value);
        // Looks the path up in the current step environment and prints the value as FlowScript; a
        // path no longer present exports the text null.
        GetScriptValueOf = Export<DiagnosticVariable>(variable =>
            DiagnosticValues.Find(Environment(), variable.VariablePath) is { } value ? DiagnosticValues.Print(value) : "null");
        GetLogText = Export<DiagnosticLog>(LogText);
        GetTextOfAllValues = presenterActionFactory.Create(() => _view.Show(view => view.OnExport(AllValues())));
        // Pins are stored per application id as a PinPath chain from leaf to root; these actions
        // send the view nothing.
        PinVariable = presenterActionFactory.Create<VariablePath>(path => clientStateContainer.PinPath(job.ApplicationId, ToPinPath(path.Segments)));
        UnpinVariable = presenterActionFactory.Create<VariablePath>(path => clientStateContainer.UnpinPath(job.ApplicationId, ToPinPath(path.Segments)));
        SetUserTracing = Tracing(logger.EnableUserLogging, logger.DisableUserLogging, (view, isTracing) => view.OnTraceUserToggle(isTracing));
        SetStepTracing = Tracing(logger.EnableStepLogging, logger.DisableStepLogging, (view, isTracing) => view.OnTraceStepToggle(isTracing));
        SetHttpTracing = Tracing(logger.EnableHttpLogging, logger.DisableHttpLogging, (view, isTracing) => view.OnTraceHttpToggle(isTracing));
        ClearLogs = presenterActionFactory.Create(() =>
        {
            logger.ClearLogs();
            return _view.Show(view => view.OnClearLogs());
        });
    }

    public PresenterAction OnInitialize { get; }
    public PresenterAction<DiagnosticVariable> GetNameOf { get; }
    public PresenterAction<SimpleVariable> GetValueOf { get; }
    public PresenterAction<DiagnosticVariable> GetScriptValueOf { get; }
    public PresenterAction<DiagnosticLog> GetLogText { get; }
    public PresenterAction GetTextOfAllValues { get; }
    public PresenterAction<VariablePath> PinVariable { get; }
    public PresenterAction<VariablePath> UnpinVariable { get; }
    public PresenterAction<bool> SetUserTracing { get; }
    public PresenterAction<bool> SetStepTracing { get; }
    public PresenterAction<bool> SetHttpTracing { get; }
    public PresenterAction ClearLogs { get; }

    /// <summary>
    /// The empty callback means enrolling sends no data; the view is filled by OnInitialize and
    /// Refresh.
    /// </summary>
    public Unenroller Enrol(IDiagnosticPanelView view) => _view.Enrol(view, _ => { });

    /// <summary>
    /// Shows the panel anew for where the job rests now.
    /// </summary>
    public Task Refresh() => _view.Show(view => view.Refresh(StepPath(), Variables(), Logs(), _evaluator));

    /// <summary>
    /// Computed again on each call through the evaluator's StepEnvironment, so the panel and the
    /// evaluator read the same variables.
    /// </summary>
    private IEnvironment<Value> Environment() => FlowScriptEvaluatorPresenter.StepEnvironment(_job);

    /// <summary>
    /// Each variable with its value as FlowScript, one a line.
    /// </summary>
    private string AllValues()
    {
        // Sorts keys ignoring case, so keys b and A give "A: …" then "b: …"; with no variables the
        // localized no-variables text is exported instead.
        var values = Environment().OrderBy(pair => pair.Key, StringComparer.OrdinalIgnoreCase).ToList();
        return values.Count == 0 ? _strings.NoVariablesFoundInApplication
            : string.Join(System.Environment.NewLine, values.Select(pair => $"{pair.Key}: {DiagnosticValues.Print(pair.Value)}"));
    }

    private IReadOnlyCollection<DiagnosticVariable> Variables() =>
        DiagnosticValues.ToVariables(Environment().OrderBy(pair => pair.Key, StringComparer.OrdinalIgnoreCase), []);

    /// <summary>
    /// The apps from the root job down to this one, then the step the job rests at (or stopped before).
    /// </summary>
    private string StepPath()
    {
        // Inserting at the front while walking up the parents puts the root app first: a job of C
        // under B under A gives A / B / C.
        var apps = new List<string>();
        for (var job = _job.ToSome(); job.TryGetValue(out var current); job = current.ParentJob)
            apps.Insert(0, current.AppName);
        // A job stopped for diagnostic names the stopped step; otherwise the current step is used
        // only when the trail is not empty, else the step is empty.
        var step = _job.IsStoppedForDiagnostic(out var stopped) ? stopped.Step.Name
            : _job.Trail.Count > 0 ? _job.CurrentStepInstance.Step.Name
            : string.Empty;
        // Empty parts are dropped so no stray separator appears, giving A / B rather than A / B /
        // .
        return string.Join(" / ", apps.Append(step).Where(part => part.Length > 0));
    }

    /// <summary>
    /// Gives an empty set when there is no client state or no pins for this application.
    /// </summary>
    private HashSet<VariablePath> PinnedVariables() =>
        _clientStateReader.TryGetState().Match(
            state => state.PinnedPaths.TryGetValue(_job.ApplicationId, out var paths) ? paths.Select(ToVariablePath).ToHashSet() : [],
            () => []);

    private List<DiagnosticLog> Logs() => [.. _job.AppLogger.GetLogs().Select(ToDiagnosticLog)];

    /// <summary>
    /// Folds from root to leaf, each node pointing to its parent: segments a, b give
    /// PinPath(PinPath(null, a), b).
    /// </summary>
    private static PinPath ToPinPath(IReadOnlyList<string> segments) =>
        segments.Aggregate((PinPath?)null, (parent, name) => new PinPath(parent, name))!;

    /// <summary>
    /// The reverse of ToPinPath: it walks from the leaf up and inserts each name at the front,
    /// restoring root-first order.
    /// </summary>
    private static VariablePath ToVariablePath(PinPath path)
    {
        var segments = new List<string>();
        for (PinPath? part = path; part is not null; part = part.Parent)
            segments.Insert(0, part.Name);
        return new VariablePath(segments);
    }

    /// <summary>
    /// A step entry names the step and its kind; a user entry is Client.Core's script log (its script and
    /// message); an HTTP entry its trace (script, request and response), an error when the status is one.
    /// </summary>
    private static DiagnosticLog ToDiagnosticLog(Log log)
    {
        switch (log.Type)
        {
            case LogType.Step:
                // A step entry uses the logger's message as source and its message type as result
                // text, and always counts as a success.
                return new DiagnosticLog(log.Time, DiagnosticLogType.Step, log.Message, DiagnosticResult.Success, log.MessageType, []);
            case LogType.User:
                // The message is JSON with Source and Message members; text that is not JSON
                // yields empty source and result.
                var entry = Json(log.Message);
                return new DiagnosticLog(log.Time, DiagnosticLogType.User, Text(entry, "Source"), DiagnosticResult.Success, Text(entry, "Message"), []);
            case LogType.Http:
                var trace = Json(log.Message);
                // The trace nests the exchange under Log, with Request and Response inside it; any
                // missing member gives null and then empty texts.
                var exchange = Member(trace, "Log");
                var request = Member(exchange, "Request");
                var response = Member(exchange, "Response");
                // A missing status becomes 0 and counts as an error; statuses 1 to 399 are
                // successes, so 404 or 500 are errors.
                var status = Member(response, "StatusCode")?.GetValue<int>() ?? 0;
                return new DiagnosticLog(log.Time, DiagnosticLogType.Http, Text(trace, "Source"),
                    status is > 0 and < 400 ? DiagnosticResult.Success : DiagnosticResult.Error,
                    $"{Text(request, "Method")} {Text(request, "Url")} {status} {Text(response, "ReasonPhrase")}".Trim(),
                    [new DiagnosticLogSection("Request", request?.ToJsonString() ?? string.Empty), new DiagnosticLogSection("Response", response?.ToJsonString() ?? string.Empty)]);
            default:
                // Any other log type is shown as an HTTP error, with its message type as source
                // and its message as result.
                return new DiagnosticLog(log.Time, DiagnosticLogType.Http, log.MessageType, DiagnosticResult.Error, log.Message, []);
        }
    }

    private static JsonNode? Json(string text)
    {
        try
        {
            // Only JsonException is caught; invalid JSON gives null, and the member readers then
            // return null or empty text.
            return JsonNode.Parse(text);
        }
        catch (System.Text.Json.JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// The member of that name, whatever the case its writer gave it.
    /// </summary>
    private static JsonNode? Member(JsonNode? node, string name) =>
        node is JsonObject members ? members.FirstOrDefault(member => string.Equals(member.Key, name, StringComparison.OrdinalIgnoreCase)).Value : null;

    /// <summary>
    /// For a string node this gives its value without quotes; objects and arrays give their JSON
    /// text.
    /// </summary>
    private static string Text(JsonNode? node, string name) => Member(node, name)?.ToString() ?? string.Empty;

    /// <summary>
    /// The first line joins the round-trip timestamp, type, source and result text; each section
    /// follows on its own line as "Header: content".
    /// </summary>
    private string LogText(DiagnosticLog log) => string.Join(System.Environment.NewLine,
        new[] { $"{log.Time:o} {log.Type} {log.Source}: {log.Result}" }.Concat(log.Sections.Select(section => $"{section.Header}: {section.Content}")));
}
