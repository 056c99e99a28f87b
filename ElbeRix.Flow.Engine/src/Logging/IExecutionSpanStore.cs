namespace ElbeRix.Flow.Engine.Logging;

/// <summary>
/// Keeps the spans that executions were started under; no part calls a member of it yet.
/// </summary>
public interface IExecutionSpanStore;
