/*
 * Stores typed settings as JSON entries in persistent storage. The async Create factory reads
 * every stored entry into memory as raw bytes, so reads never wait for storage. Each getter first
 * checks its per-type cache, then deserializes the raw bytes and caches the result. Each setter
 * skips values that are unchanged, updates the cache and the raw bytes right away, and queues a
 * storage write that runs after all earlier writes.
 */
using System.Text.Json;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class SettingStore : ISettingsStore
{
    private readonly IPersistentStorage _storage;
    private readonly Lock _writeQueueLock = new();
    private readonly Dictionary<string, byte[]> _storedEntries = [];

    /// <summary>
    /// Keeps persisted writes in request order without blocking settings changed while storage is waiting.
    /// </summary>
    private Task _pendingWrite = Task.CompletedTask;

    private readonly Dictionary<string, bool> _boolDic = [];
    private readonly Dictionary<string, int> _intDic = [];
    private readonly Dictionary<string, string> _stringDic = [];
    private readonly Dictionary<string, IEnumerable<string>> _stringsDic = [];

    private SettingStore(IPersistentStorage storage)
    {
        _storage = storage;
    }

    /// <summary>
    /// The constructor is private because the stored entries must be loaded, which requires
    /// awaiting, before the store can be used.
    /// </summary>
    public static async ValueTask<SettingStore> Create(IPersistentStorage storage)
    {
        var result = new SettingStore(storage);
        await result.LoadStoredEntries();
        return result;
    }

    private async ValueTask LoadStoredEntries()
    {
        var entryIds = await _storage.GetEntries();

        foreach (var entryId in entryIds)
        {
            // Each entry's stream is copied completely into a byte array and disposed, so storage
            // streams are not kept open after loading.
            await using var stream = await _storage.ReadEntry(entryId);
            using var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream);
            _storedEntries[entryId] = memoryStream.ToArray();
        }
    }

    private IMaybe<byte[]> TryGetStoredEntry(string key)
    {
        if (!_storedEntries.TryGetValue(key, out var data))
        {
            return Actually.No<byte[]>();
        }

        return data.ToSome();
    }

    /// <summary>
    /// Missing keys and bytes that cannot be read as T both give no value. For example, an entry
    /// holding a JSON string read through GetInt makes the deserializer throw and returns nothing.
    /// </summary>
    private IMaybe<T> TryGet<T>(string key)
    {
        try
        {
            if (!TryGetStoredEntry(key).TryGetValue(out var data))
            {
                return Actually.No<T>();
            }

            var result = JsonSerializer.Deserialize(data, typeof(T), SettingStoreJsonContext.Default);
            return ((T?)result).ToMaybe();
        }
        catch
        {
            return Actually.No<T>();
        }
    }

    public IMaybe<bool> GetBool(string key)
    {
        if (_boolDic.TryGetValue(key, out var value))
        {
            return value.ToSome();
        }

        if (TryGet<bool>(key).TryGetValue(out value))
        {
            _boolDic.Add(key, value);
            return value.ToSome();
        }

        return Actually.No<bool>();
    }

    public IMaybe<int> GetInt(string key)
    {
        if (_intDic.TryGetValue(key, out var value))
        {
            return value.ToSome();
        }

        if (TryGet<int>(key).TryGetValue(out value))
        {
            _intDic.Add(key, value);
            return value.ToSome();
        }

        return Actually.No<int>();
    }

    public IMaybe<string> GetString(string key)
    {
        if (_stringDic.TryGetValue(key, out var value))
        {
            return value.ToSome();
        }

        if (TryGet<string>(key).TryGetValue(out value))
        {
            _stringDic.Add(key, value);
            return value.ToSome();
        }

        return Actually.No<string>();
    }

    public IMaybe<IEnumerable<string>> GetStrings(string key)
    {
        if (_stringsDic.TryGetValue(key, out var value))
        {
            return value.ToSome();
        }

        // Lists are stored as List<string> and handed out as IEnumerable<string>.
        if (TryGet<List<string>>(key).TryGetValue(out var list))
        {
            _stringsDic.Add(key, list);
            return list.AsEnumerable().ToSome();
        }

        return Actually.No<IEnumerable<string>>();
    }

    /// <summary>
    /// Comparing with the current value first avoids a storage write when a setting is set to the
    /// value it already has.
    /// </summary>
    public void PutBool(string key, bool value)
    {
        if (GetBool(key).TryGetValue(out var current) && current == value)
        {
            return;
        }

        _boolDic[key] = value;
        Persist(key, JsonSerializer.SerializeToUtf8Bytes(value, SettingStoreJsonContext.Default.Boolean));
    }

    public void PutInt(string key, int value)
    {
        if (GetInt(key).TryGetValue(out var current) && current == value)
        {
            return;
        }

        _intDic[key] = value;
        Persist(key, JsonSerializer.SerializeToUtf8Bytes(value, SettingStoreJsonContext.Default.Int32));
    }

    public void PutString(string key, string value)
    {
        if (GetString(key).TryGetValue(out var current) && current == value)
        {
            return;
        }

        _stringDic[key] = value;
        Persist(key, JsonSerializer.SerializeToUtf8Bytes(value, SettingStoreJsonContext.Default.String));
    }

    public void PutStrings(string key, IEnumerable<string> strings)
    {
        // The input is copied into a new list, so later changes to the caller's collection alter
        // neither the cache nor the bytes being written.
        var list = strings.ToList();

        // The lists are compared element by element in order, so the same strings in a different
        // order count as a change.
        if (GetStrings(key).TryGetValue(out var current) && current.SequenceEqual(list))
        {
            return;
        }

        _stringsDic[key] = list;
        Persist(key, JsonSerializer.SerializeToUtf8Bytes(list, SettingStoreJsonContext.Default.ListString));
    }

    /// <summary>
    /// Updating the in-memory bytes right away means later reads see the new value before the
    /// storage write has finished.
    /// </summary>
    private void Persist(string key, byte[] data)
    {
        _storedEntries[key] = data;

        // The lock makes reading and replacing the queue tail one atomic step, so concurrent
        // setters cannot both chain onto the same earlier write and lose the order.
        lock (_writeQueueLock)
        {
            // Each write starts only after the previous one has finished, on the thread pool.
            // Writes for the same key therefore reach storage in the order in which they were
            // requested.
            var write = _pendingWrite
                .ContinueWith(
                    async _ => await _storage.WriteEntry(key, stream => stream.WriteAsync(data)),
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    TaskScheduler.Default)
                .Unwrap();

            // The stored tail reads the write's exception instead of passing it on, so it always
            // completes successfully. A failed write therefore does not stop later writes from
            // running.
            _pendingWrite = write.ContinueWith(
                task => task.Exception,
                CancellationToken.None,
                TaskContinuationOptions.None,
                TaskScheduler.Default);
        }
    }
}
