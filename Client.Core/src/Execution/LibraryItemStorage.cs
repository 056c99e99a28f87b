/*
 * Stores library item content in persistent storage. Each entry key is built from the current
 * environment key, the item id and the content key, so each environment and content key pair gets
 * its own entry.
 */
using Client.Glossary;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public class LibraryItemStorage : ILibraryItemStorage
{
    private readonly IPersistentStorage _persistentStorage;
    private readonly IEnvironmentKeyProvider _environmentKeyProvider;

    public LibraryItemStorage(IPersistentStorage persistentStorage, IEnvironmentKeyProvider environmentKeyProvider)
    {
        _persistentStorage = persistentStorage;
        _environmentKeyProvider = environmentKeyProvider;
    }

    public async ValueTask PutLibraryItem(
        LibraryItemId id, LibraryItemContentKey contentKey, Stream dataStream, CancellationToken cancellationToken)
    {
        try
        {
            // The copy observes the cancellation token, so cancelling it ends the write through
            // the catch below.
            await _persistentStorage.WriteEntry(GetEntryKey(id, contentKey), async s => await dataStream.CopyToAsync(s, cancellationToken));
        }
        catch
        {
            // On any failure while writing, including cancellation, a partly written entry is
            // deleted before the exception is rethrown, so ContainsLibraryItem and GetLibraryItem
            // will not report truncated content.
            var entryKey = GetEntryKey(id, contentKey);
            if (await _persistentStorage.ContainsEntry(entryKey))
            {
                await _persistentStorage.DeleteEntry(entryKey);
            }

            throw;
        }
    }

    public async ValueTask<IMaybe<Stream>> GetLibraryItem(LibraryItemId id, LibraryItemContentKey contentKey)
    {
        // A missing entry returns none instead of attempting a read; the key is built twice, once
        // for each storage call.
        if (!await _persistentStorage.ContainsEntry(GetEntryKey(id, contentKey)))
        {
            return Actually.No<Stream>();
        }

        return (await _persistentStorage.ReadEntry(GetEntryKey(id, contentKey))).ToSome();
    }

    public ValueTask<bool> ContainsLibraryItem(LibraryItemId id, LibraryItemContentKey contentKey) =>
        _persistentStorage.ContainsEntry(GetEntryKey(id, contentKey));

    public async ValueTask Clear()
    {
        // Unlike the other methods, this uses no environment-specific key and calls DeleteAll on
        // the whole storage.
        await _persistentStorage.DeleteAll();
    }

    /// <summary>
    /// The environment key is resolved on every call, so the current environment decides which
    /// entries the other methods see.
    /// </summary>
    private string GetEntryKey(LibraryItemId id, LibraryItemContentKey contentKey) =>
        // keep entry keys short to avoid file system path length limitations
        $"{_environmentKeyProvider.GetCurrentEnvironmentKey(null).ToShortString()}-{id.Value.ToShortGuid()}-{contentKey.CacheKey}";
}
