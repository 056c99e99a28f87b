using System.Collections.Concurrent;
using System.Diagnostics;
using Client.Glossary;

namespace Client.Core.Telemetry;

/// <summary>
/// The span each execution was started under, by execution, while the client runs: later spans of
/// the execution (pause, stop, sub-executions) hang under it.
/// </summary>
public sealed class ExecutionSpanStorage : IExecutionSpanStorage
{
    private readonly ConcurrentDictionary<ExecutionId, ActivityContext> _spans = new();

    public void Store(ExecutionId executionId, ActivityContext context) => _spans[executionId] = context;

    /// <summary>
    /// The default context (no parent) for an execution started before this run of the client.
    /// </summary>
    public ActivityContext Get(ExecutionId executionId) => _spans.GetValueOrDefault(executionId);

    public void Remove(ExecutionId executionId) => _spans.TryRemove(executionId, out _);

    public ValueTask Clear()
    {
        _spans.Clear();
        return ValueTask.CompletedTask;
    }
}
