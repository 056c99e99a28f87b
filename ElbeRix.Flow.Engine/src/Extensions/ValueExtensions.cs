/*
 * Finds the binaries a value or an environment refers to, turning each storage entry id the binary
 * finder reports into a treasure id.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Extensions;

public static class ValueExtensions
{
    /// <summary>
    /// The treasures that hold the content of the value's binaries.
    /// </summary>
    public static IAsyncEnumerable<Treasure> FindBinaries(this Value value) =>
        BinaryFinder.FindAllStorageEntryIds(value).Select(id => new Treasure(StorageToTreasureAdapter.ToTreasureId(id))).ToAsyncEnumerable();

    /// <summary>
    /// Gathers ids over every variable into a set, so a binary shared by several variables counts
    /// once; the result is ready without awaiting.
    /// </summary>
    public static ValueTask<ImmutableHashSet<TreasureId>> FindBinariesIds(this IEnvironment<Value> environment, CancellationToken ct = default) =>
        new(environment.SelectMany(variable => BinaryFinder.FindAllStorageEntryIds(variable.Value)).Select(StorageToTreasureAdapter.ToTreasureId).ToImmutableHashSet());
}
