/*
 * Supplies prepare-execution spans, which can be linked asynchronously to an origin execution,
 * plus a logger.
 */
using Client.Glossary;

namespace Client.Core.Telemetry;

public interface ICoreTelemetry
{
    IPrepareExecutionSpan CreatePrepareExecutionSpan();
    ValueTask<IPrepareExecutionSpan> CreatePrepareExecutionSpanLinkedTo(ExecutionId originExecutionId);
    Microsoft.Extensions.Logging.ILogger Logger { get; }
}
