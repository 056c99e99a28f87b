/*
 * Creates a queued-execution runner bound to one execution id.
 */
using Client.Glossary;

namespace Client.Core;

public interface IQueuedExecutionRunnerFactory
{
    IQueuedExecutionRunner Create(ExecutionId executionId);
}
