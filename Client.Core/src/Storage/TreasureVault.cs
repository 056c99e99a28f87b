/*
 * Stores treasures as entries in a persistent storage, each keyed by the short-guid form of its
 * id. A separate entry holds the remote-cache state, which records the expiration of each remotely
 * cached treasure per connector. CreateVault loads that state once. PutRemoteCache changes it
 * under a semaphore and persists it before replacing the in-memory copy. GetRemoteCacheExpiration
 * reads the in-memory copy without taking the lock. Comb deletes stored entries except the kept
 * treasures and the remote-cache entry.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using System.Collections.Immutable;
using System.Text.Json;

namespace Client.Core.Storage;

public class TreasureVault : ITreasureVault
{
    /// <summary>
    /// Storage key of the serialized remote-cache state; Comb excludes it from deletion.
    /// </summary>
    private const string RemoteCacheKey = "RemoteCache";
    private readonly IPersistentStorage _storage;

    /// <summary>
    /// Replaced as a whole on each change rather than mutated, so a reader sees either the old or
    /// the new state.
    /// </summary>
    private RemoteCachedState _remoteCachedState = new RemoteCachedState(ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>.Empty);
    /// <summary>
    /// Lets only one remote-cache update run at a time, so concurrent puts cannot overwrite each
    /// other's changes.
    /// </summary>
    private readonly SemaphoreSlim _lockSemaphore = new SemaphoreSlim(1, 1);

    private TreasureVault(IPersistentStorage storage)
    {
        _storage = storage;
    }

    private TreasureVault(IPersistentStorage storage, RemoteCachedState cachedState)
    {
        _storage = storage;
        _remoteCachedState = cachedState;
    }

    /// <summary>
    /// When the cache entry is missing, unreadable, or deserializes to null, the result is a vault
    /// with empty remote-cache state instead of a failure.
    /// </summary>
    public static async ValueTask<ITreasureVault> CreateVault(IPersistentStorage storage)
    {
        if (await storage.ContainsEntry(RemoteCacheKey))
        {
            try
            {
                Stream cacheState = await storage.ReadEntry(RemoteCacheKey);
                await using (cacheState)
                {
                    RemoteCachedState state = await JsonSerializer.DeserializeAsync(cacheState, ClientCoreJsonContext.Default.RemoteCachedState) ??
                                              new RemoteCachedState(ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>.Empty);
                    return new TreasureVault(storage, state);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        return new TreasureVault(storage);
    }

    public async ValueTask ClearVault()
    {
        // The in-memory state is reset as well, because the storage wipe also removes the
        // persisted remote-cache entry.
        _remoteCachedState = new RemoteCachedState(ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>.Empty);
        await _storage.DeleteAll();
    }

    public async ValueTask RemoveTreasure(TreasureId id)
    {
        // Every treasure method here derives the storage key the same way, from the short-guid
        // form of the id.
        await _storage.DeleteEntry(id.Value.ToShortGuid());
    }

    public async ValueTask<Stream> OpenTreasure(TreasureId id)
    {
        return await _storage.ReadEntry(id.Value.ToShortGuid());
    }

    public async ValueTask<Treasure> WriteTreasure(TreasureId id, Func<Stream, ValueTask> writer)
    {
        await _storage.WriteEntry(id.Value.ToShortGuid(), writer);
        return new Treasure(id);
    }

    public async ValueTask<bool> VaultContains(TreasureId id)
    {
        return await _storage.ContainsEntry(id.Value.ToShortGuid());
    }

    private static async Task WriteCachedState(Stream stream, RemoteCachedState state)
    {
        await JsonSerializer.SerializeAsync(stream, state, ClientCoreJsonContext.Default.RemoteCachedState);
    }
    
    public async ValueTask PutRemoteCache(ConnectorId connectorId, Blob blob)
    {
        await UpdateState(() =>
        {
            // Example: if connector A holds {T1: d1}, putting blob T2 with d2 gives {T1: d1, T2:
            // d2}, and putting T1 again with d3 replaces d1. A connector with no map gets a new
            // one-item map.
            return new RemoteCachedState(_remoteCachedState.RemotelyCached.TryInsertOrUpdate(
                connectorId,
                _remoteCachedState.RemotelyCached.TryGetValue(connectorId, out ImmutableDictionary<TreasureId, DateTimeOffset>? cache)
                    ? cache.SetItem(blob.TreasureId, blob.ExpirationDate)
                    : ImmutableDictionary<TreasureId, DateTimeOffset>.Empty.Add(blob.TreasureId, blob.ExpirationDate)));
        });
    }

    private async ValueTask UpdateState(Func<RemoteCachedState> cacheUpdater)
    {
        await _lockSemaphore.WaitAsync();
        try
        {
            RemoteCachedState newState = cacheUpdater();

            // Only write if something actually changed to save I/O
            if (newState == _remoteCachedState)
            {
                return;
            }

            await _storage.WriteEntry(RemoteCacheKey, async stream =>
            {
                await WriteCachedState(stream, newState);
            });

            // Memory changes only after the write succeeds, so a failed write leaves the previous
            // state in place.
            _remoteCachedState = newState;
        }
        finally
        {
            _lockSemaphore.Release();
        }
    }

    /// <summary>
    /// Returns None when either the connector or the treasure under it is unknown.
    /// </summary>
    public IMaybe<DateTimeOffset> GetRemoteCacheExpiration(ConnectorId connectorId, TreasureId treasureId)
    {
        if (!_remoteCachedState.RemotelyCached.TryGetValue(connectorId, out ImmutableDictionary<TreasureId, DateTimeOffset>? treasureCache))
        {
            return new None<DateTimeOffset>();
        }

        if (!treasureCache.TryGetValue(treasureId, out DateTimeOffset expirationDate))
        {
            return new None<DateTimeOffset>();
        }

        return new Some<DateTimeOffset>(expirationDate);
    }

    public async Task Comb(IEnumerable<TreasureId> treasureIdsToKeep)
    {
        // Example: if the entries are {a, b, RemoteCache} and the kept ids map to {a}, only b is
        // deleted. The keys are copied to a list before the loop starts deleting.
        IEnumerable<string> keys = (await _storage.GetEntries()).Except(treasureIdsToKeep.Select(x => x.Value.ToShortGuid()).And(RemoteCacheKey)).ToList();
        foreach (string key in keys)
        {
            await _storage.DeleteEntry(key);
        }
    }
}
