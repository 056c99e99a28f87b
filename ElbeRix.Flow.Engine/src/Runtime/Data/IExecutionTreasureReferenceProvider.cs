using Client.Glossary;

namespace ElbeRix.Flow.Engine.Runtime.Data;

/// <summary>
/// The treasures of an execution that others (its queued executions) still refer to.
/// </summary>
public interface IExecutionTreasureReferenceProvider
{
    Task<IReadOnlySet<TreasureId>> GetReferencedTreasures(ExecutionId executionId);
}
