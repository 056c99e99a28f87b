/*
 * Extends the execution span store with an asynchronous clear operation.
 */
using ElbeRix.Flow.Engine.Logging;

namespace Client.Core.Telemetry;

public interface IExecutionSpanStorage : IExecutionSpanStore
{
    ValueTask Clear();
}
