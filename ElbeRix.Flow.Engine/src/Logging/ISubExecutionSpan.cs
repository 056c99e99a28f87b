using Client.Glossary;

namespace ElbeRix.Flow.Engine.Logging;

/// <summary>
/// The span of a sub-execution's start; it becomes the starter context of the execution stored under it.
/// </summary>
public interface ISubExecutionSpan
{
    ValueTask StoreExecution(ExecutionId executionId);
}
