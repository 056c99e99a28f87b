using Client.Glossary;

namespace ElbeRix.Flow.Engine.Context;

public interface ITreasureCleaner
{
    /// <summary>
    /// Removes every treasure of the execution except the listed ones.
    /// </summary>
    Task Comb(ExecutionId executionId, IEnumerable<TreasureId> treasures);
}
