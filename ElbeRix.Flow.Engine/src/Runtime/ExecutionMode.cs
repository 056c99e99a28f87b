namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// How a user execution runs: normally, or as a diagnostic run, whose queued executions run at once.
/// </summary>
public enum ExecutionMode
{
    Normal,
    DiagnosticRun,
}
