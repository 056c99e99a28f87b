/*
 * Backs the script runtime's local storage with persistent storage: each partition is a subsector
 * and each key an entry. An entry holds a JSON Entry whose Version is "1" and whose Value is the
 * stored string. Lookups check that the partition exists before opening it, and a missing
 * partition or key gives null, false or an empty array. Exists, Delete, DeleteAll and ListKeys
 * reject a null or empty partition at once; Get and Set do not check it.
 */
using ElbeRix.Framework.Storage;
using Engine.Scripting2.Runtime.Lib.LocalStorage;

namespace Client.Core.Storage;

public class PersistentFlowScriptLocalStorage(IPersistentStorage persistentStorage) : ILocalStorage
{
    public async ValueTask<Entry?> Get(string partition, string key)
    {
        if (!await persistentStorage.ContainsSubsector(partition))
            return null;

        var storage = persistentStorage.Subsector(partition);
        if (!await storage.ContainsEntry(key))
            return null;

        var stream = await storage.ReadEntry(key);
        await using var _ = stream; // dispose later
        // Can also return null if the stored JSON is null.
        return await System.Text.Json.JsonSerializer.DeserializeAsync(stream, ClientCoreJsonContext.Default.Entry);
    }

    public async ValueTask<bool> Set(string partition, string key, string value)
    {
        var entry = new Entry
        {
            Version = "1",
            Value = value
        };
        // Any exception while opening the partition or writing is reported as false instead of
        // being thrown.
        try
        {
            await persistentStorage.Subsector(partition).WriteEntry(key, async writer =>
            {
                await System.Text.Json.JsonSerializer.SerializeAsync(writer, entry, ClientCoreJsonContext.Default.Entry);
                await writer.FlushAsync();
            });

            return true;
        }
        catch
        {
            return false;
        }
    }

    public async ValueTask<bool> Exists(string partition, string key)
    {
        if (string.IsNullOrEmpty(partition))
            return false;

        var containsPartition = await persistentStorage.ContainsSubsector(partition);
        if (containsPartition)
            containsPartition = await persistentStorage.Subsector(partition).ContainsEntry(key);

        return containsPartition;
    }

    public async ValueTask<bool> Delete(string partition, string key)
    {
        if (string.IsNullOrEmpty(partition))
            return false;

        if (!await persistentStorage.ContainsSubsector(partition))
            return false;

        // True is returned only when the key existed and its entry was deleted.
        if (!await persistentStorage.Subsector(partition).ContainsEntry(key))
            return false;
        await persistentStorage.Subsector(partition).DeleteEntry(key);
        return true;
    }

    public async ValueTask<bool> DeleteAll(string partition)
    {
        if (string.IsNullOrEmpty(partition))
            return false;

        if (!await persistentStorage.ContainsSubsector(partition))
            return false;

        await persistentStorage.DeleteSubsector(partition);
        return true;
    }

    public async ValueTask<string[]> ListKeys(string partition)
    {
        if (string.IsNullOrEmpty(partition))
            return [];

        if (!await persistentStorage.ContainsSubsector(partition))
            return [];

        // Lists the names of the entries stored in the partition, which are the keys written by
        // Set.
        return (await persistentStorage.Subsector(partition).GetEntries()).ToArray();
    }
}
