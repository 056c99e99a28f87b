using System.Diagnostics;
using Client.Glossary;
using ElbeRix.Flow.Engine.Context;
using Microsoft.Extensions.Logging;

namespace ElbeRix.Flow.Engine.Logging;

/// <summary>
/// Traces the life of executions: each span hangs under the context that started the execution.
/// </summary>
public interface IExecutionTelemetry
{
    ILogger Logger { get; }
    ValueTask<ActivityContext> GetExecutionStarterContext(ExecutionId executionId);
    ValueTask RemoveExecutionSpan(ExecutionId executionId);
    IExecutionSpan CreateStopExecution(IExecutionContext context, ActivityContext parent);
    IExecutionSpan CreatePauseExecution(IExecutionContext context, ActivityContext parent);
    ISubExecutionSpan CreateStartSubExecutionSpan(IExecutionContext context, ActivityContext parent);
}
