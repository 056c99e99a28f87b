using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// Lets binary values keep their content as treasures: a storage entry id is the treasure id's text.
/// </summary>
public class StorageToReadonlyTreasureAdapter(IReadonlyTreasurer treasurer) : IReadonlyStorage
{
    public Task<Stream> Open(StorageEntryId id) => treasurer.OpenTreasure(ToTreasureId(id));

    public ValueTask<bool> Contains(StorageEntryId id) => treasurer.ContainsTreasure(ToTreasureId(id));

    public static TreasureId ToTreasureId(StorageEntryId id) => new(Guid.Parse(id.Value));

    public static StorageEntryId ToStorageEntryId(TreasureId id) => new(id.Value.ToString());
}
