namespace ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;

/// <summary>
/// The kinds of step a diagnostic run can stop at.
/// </summary>
public enum BreakPointType
{
    UserStep,
    MachineStep,
    Decision,
    Assignment,
    Assertion,
    Checkpoint,
    Event,
    Script,
    Table
}

public static class BreakPointTypeExtensions
{
    /// <summary>
    /// The kind's name as the panel shows it: "MachineStep" becomes "Machine step".
    /// </summary>
    public static string GetName(this BreakPointType type)
    {
        var name = type.ToString();
        return string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) ? " " + char.ToLowerInvariant(c) : c.ToString()));
    }
}

public enum DiagnosticVariableType
{
    Null,
    Text,
    Number,
    Boolean,
    Date,
    Binary,
    Sequence,
    Record
}

/// <summary>
/// What a diagnostic log entry traces: the user's own log lines, the steps, or HTTP calls.
/// </summary>
public enum DiagnosticLogType
{
    User,
    Step,
    Http
}

/// <summary>
/// How what a log entry traces ended.
/// </summary>
public enum DiagnosticResult
{
    Success,
    Error
}

/// <summary>
/// What a designer's legacy link asks a diagnostic session to start.
/// </summary>
public interface ILegacyDiagnosticStartInfo;

/// <summary>
/// The connection to the designer that drives diagnostic runs.
/// </summary>
public interface IDiagnosticConnectionHandler
{
    void SetStarter(IDiagnosticConnectionStarter starter);
    void SetBreakpointReceiver(IDiagnosticBreakpointReceiver receiver);

    /// <summary>
    /// Asks the designer for what to start.
    /// </summary>
    void RequestStartingParameters();

    /// <summary>
    /// Tells the designer that what it asked for runs.
    /// </summary>
    void SessionStarted();
}
