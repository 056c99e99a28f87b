/*
 * Adds saving to the read-only adapter, writing through the treasurer under the treasure id parsed
 * from the entry id.
 */
using ElbeRix.Flow.Engine.Runtime.Data;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Scripting;

public sealed class StorageToTreasureAdapter(ITreasurer treasurer) : StorageToReadonlyTreasureAdapter(treasurer)
{
    public Task Save(StorageEntryId id, Func<Stream, ValueTask> writer) => treasurer.SaveTreasure(writer, ToTreasureId(id));
}
