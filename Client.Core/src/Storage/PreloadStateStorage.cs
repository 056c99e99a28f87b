/*
 * Tracks, for each preload reference, the set of preload resource ids held and which id was stored
 * latest, and persists the whole collection as one JSON item named "state". The collection record
 * is immutable, so each operation returns a new instance. The storage class applies each change by
 * taking the currently stored collection, or an empty one if none exists, transforming it, and
 * passing the result back to a cached item storage.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public record PreloadState(
    DateTimeOffset LatestWhen,
    PreloadResourceId LatestResourceId,
    ImmutableHashSet<PreloadResourceId> ResourceIds
);

public record PreloadUpdateState(
    PreloadReference Reference,
    DateTimeOffset LatestWhen,
    PreloadResourceId ResourceId
);

public record PreloadStateCollection(ImmutableDictionary<PreloadReference, PreloadState> PreloadStates)
{
    public static PreloadStateCollection Create() => new(ImmutableDictionary<PreloadReference, PreloadState>.Empty);

    public PreloadStateCollection AddOrUpdateState(PreloadUpdateState state)
    {
        // Resource ids accumulate: an update adds its id to the set already held for the
        // reference, so ids from earlier updates stay until removed explicitly. For example,
        // storing r1 and then r2 for reference A gives latest r2 with the set {r1, r2}, and
        // storing r2 again leaves the set unchanged.
        var alreadyStoredState = this.PreloadStates.TryGetValue(state.Reference, out var previousState)
            ? previousState.ResourceIds.Add(state.ResourceId)
            : ImmutableHashSet.Create(state.ResourceId);

        var updatedPreloadState = new PreloadState(
            state.LatestWhen,
            state.ResourceId,
            alreadyStoredState
        );
        return this with
        {
            PreloadStates = this.PreloadStates.SetItem(state.Reference, updatedPreloadState)
        };
    }

    public PreloadStateCollection RemovePreloadResourceReferences(
        PreloadReference preloadReference,
        IReadOnlyCollection<PreloadResourceId> unusedStaleResourceIds
    )
    {
        // An unknown reference returns this same instance. Otherwise only the listed ids leave the
        // set, while LatestWhen and LatestResourceId are kept as they are, even when the latest id
        // is among those removed.
        if (!PreloadStates.TryGetValue(preloadReference, out var preloadState)) return this;

        var updatedPreloadState = preloadState with
        {
            ResourceIds = preloadState.ResourceIds.Except(unusedStaleResourceIds)
        };
        return this with
        {
            PreloadStates = this.PreloadStates.SetItem(preloadReference, updatedPreloadState)
        };
    }

    public PreloadStateCollection RemovePreloadReference(PreloadReference reference)
    {
        // Returning this when the key is absent avoids building a new record for a no-op removal.
        if (!PreloadStates.ContainsKey(reference)) return this;

        return this with
        {
            PreloadStates = this.PreloadStates.Remove(reference)
        };
    }
}

public interface IPreloadStateStorageReader
{
    ValueTask<IMaybe<PreloadStateCollection>> ReadStateCollection();
}

public interface IPreloadStateStorageWriter
{
    Task AddOrUpdateState(PreloadUpdateState state);

    Task RemovePreloadResourceReferences(
        PreloadReference reference,
        IReadOnlyCollection<PreloadResourceId> unusedStaleResourceIds
    );

    Task RemovePreloadReference(PreloadReference reference);
}

public interface IPreloadStateStorage : IPreloadStateStorageReader, IPreloadStateStorageWriter;

public class PreloadStateStorage : IPreloadStateStorage
{
    private readonly CachedItemStorage<PreloadStateCollection> _stateStorage;

    public PreloadStateStorage(IPersistentStorage storage)
    {
        _stateStorage = new CachedItemStorage<PreloadStateCollection>(
            storage,
            "state",
            PreloadStateCollectionJsonContext.Default.PreloadStateCollection
        );
    }

    public ValueTask<IMaybe<PreloadStateCollection>> ReadStateCollection() => _stateStorage.Read();

    public async Task AddOrUpdateState(PreloadUpdateState state)
    {
        // When nothing is stored yet, the change is applied to an empty collection, so the first
        // update creates the stored state.
        await UpdateStates(oldStateMaybe =>
            oldStateMaybe.Otherwise(PreloadStateCollection.Create).AddOrUpdateState(state)
        );
    }

    public async Task RemovePreloadResourceReferences(
        PreloadReference reference,
        IReadOnlyCollection<PreloadResourceId> unusedStaleResourceIds
    )
    {
        await UpdateStates(oldStateMaybe =>
            oldStateMaybe.Otherwise(PreloadStateCollection.Create)
                .RemovePreloadResourceReferences(reference, unusedStaleResourceIds));
    }

    public async Task RemovePreloadReference(PreloadReference reference)
    {
        await UpdateStates(oldStateMaybe =>
            oldStateMaybe.Otherwise(PreloadStateCollection.Create).RemovePreloadReference(reference));
    }

    private async Task UpdateStates(
        Func<IMaybe<PreloadStateCollection>, PreloadStateCollection> storageUpdater)
    {
        // The updater always reports success, so each call hands the transformed collection to the
        // cached storage as its result; Unit is the unused failure type.
        await _stateStorage.Update(oldStateMaybe => Result<PreloadStateCollection, Unit>.Success(
            storageUpdater(oldStateMaybe)
        ));
    }
}
