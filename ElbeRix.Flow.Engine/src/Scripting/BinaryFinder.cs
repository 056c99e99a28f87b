using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Scripting;

/// <summary>
/// Finds the binaries in a value, through its sequences and records.
/// </summary>
public static class BinaryFinder
{
    public static IEnumerable<StorageEntryId> FindAllStorageEntryIds(Value value) => FindAll(value).Select(binary => binary.Id);

    internal static IEnumerable<Binary> FindAll(Value value) =>
        value.IsBinary(out var binary) ? [binary]
        : value.IsMaterializedSequence(out var items) ? items.SelectMany(FindAll)
        : value.IsRecord(out var fields) ? fields.Values.SelectMany(FindAll)
        : [];
}
