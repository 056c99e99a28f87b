/*
 * Keeps one item of type T as JSON in a named storage entry and caches the last value read or
 * written in memory. Write, Update and DeleteItem run under a single-slot semaphore so they don't
 * interleave, while Read takes no lock. Update reads the item, lets the caller transform it, and
 * writes only when the transformation succeeds.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using ElbeRix.Framework;

namespace Client.Core.Storage;

public class CachedItemStorage<T> where T : class
{
    private readonly IPersistentStorage _storage;
    private readonly JsonTypeInfo<T> _jsonTypeInfo;
    private readonly string _itemName;

    /// <summary>
    /// Null until a successful Read or write; once set, Read returns it without touching storage.
    /// </summary>
    private T? _cachedItem;
    
    /// <summary>
    /// Lock for single thread access to file.
    /// </summary>
    private readonly SemaphoreSlim _lockSemaphore = new SemaphoreSlim(1, 1);
    
    public CachedItemStorage(IPersistentStorage storage, string itemName, JsonTypeInfo<T> jsonTypeInfo)
    {
        _storage = storage;
        _itemName = itemName;
        _jsonTypeInfo = jsonTypeInfo;
    }

    public async ValueTask<IMaybe<T>> Read()
    {
        if (_cachedItem != null)
        {
           return new Some<T>(_cachedItem);
        }

        if (! await _storage.ContainsEntry(_itemName))
        {
            return new None<T>();
        }

        T? item;
        try
        {
            await using var stream = await _storage.ReadEntry(_itemName);
            // An absent, unreadable or empty stream yields null and so None; any exception while
            // opening the entry or deserializing it is caught and also gives None.
            item = (stream != null && stream.CanRead && stream.Length > 0)
                ? await JsonSerializer.DeserializeAsync(stream, _jsonTypeInfo)
                : null;
        }
        catch
        {
            return new None<T>();
        }
        if (item == default)
            return new None<T>();
        
        _cachedItem = item; 
        return new Some<T>(_cachedItem);
    }

    public async Task Write(T item)
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            await WriteInternal(item);
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }
    
    /// <summary>
    /// The caller must hold the semaphore; Update calls this instead of Write because SemaphoreSlim
    /// is not reentrant, so Write would wait on the lock Update already holds.
    /// </summary>
    private async Task WriteInternal(T item)
    {
        await _storage.WriteEntry(_itemName, async writer =>
        {
            await JsonSerializer.SerializeAsync(writer, item, _jsonTypeInfo);
            await writer.FlushAsync();
        });

        // Reached only after WriteEntry completes, so a failed write leaves the previous cached
        // value in place.
        _cachedItem = item;
    }
    
    
    /// <summary>
    /// Reads the item from storage, giving you the ability to update it.
    /// </summary>
    /// <typeparam name="R">The representation of the error message that could be returned if it fails</typeparam>
    /// <returns>A none if it was successful, otherwise a Some with the error message</returns>
    public async Task<IMaybe<R>> Update<R>(Func<IMaybe<T>, Result<T, R>> updateTransformation)
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            var readItem = await Read();
            var result = updateTransformation(readItem);
            if (result.TryGetSuccessOrFailure(out var item, out var error))
            {
                await WriteInternal(item);
                return new None<R>();
            }
            
            return new Some<R>(error);
        }
        finally
        {
           _lockSemaphore.Release();
        }
    }
    
    public async Task DeleteItem()
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            // With the cache cleared, the next Read goes back to storage.
            _cachedItem = default;
            await _storage.DeleteEntry(_itemName);            
        }
        finally
        {
            _lockSemaphore.Release();            
        }

    }
}
