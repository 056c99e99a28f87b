using Engine.Scripting2;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// Processes each record of a sequence in an environment of the record's members over an outer one.
/// </summary>
public sealed class NestedEnvironmentProcessor<T>(Func<Value, EvaluationEnvironment, int, ValueTask<T>> process)
{
    /// <summary>
    /// Stops at cancellation with what it has; throws when the value is no sequence of records.
    /// </summary>
    public async Task<IReadOnlyList<T>> ProcessSequenceOfRecords(Value sequence, IEnvironment<Value> environment, IReadOnlyList<ModuleMap<Value>> modules,
        RuntimeOptions options, CancellationToken ct = default)
    {
        if (!sequence.IsMaterializedSequence(out var items))
            throw new InvalidOperationException("Expected a sequence of records");
        var results = new List<T>();
        for (var index = 0; index < items.Count && !ct.IsCancellationRequested; index++)
        {
            if (!items[index].IsRecord(out var fields))
                throw new InvalidOperationException($"Item {index} is no record");
            results.Add(await process(items[index], new EvaluationEnvironment(fields, environment, modules, options), index));
        }
        return results;
    }
}
