using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Storage;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Values;

/// <summary>
/// Keeps values as entries of a storage, their binaries in the treasurer.
/// </summary>
public static class ValueStore
{
    public static ValueTask StoreValue(string key, Value value, IPersistentStorage storage, ITreasurer treasurer) =>
        storage.WriteEntry(key, stream => value.Accept(new ValueWriter(treasurer, stream)));

    public static async ValueTask<Value> ReadValue(string key, IPersistentStorage storage, ITreasurer treasurer)
    {
        await using var stream = await storage.ReadEntry(key);
        using var reader = new ValueReader(treasurer, stream);
        return reader.Read();
    }
}
