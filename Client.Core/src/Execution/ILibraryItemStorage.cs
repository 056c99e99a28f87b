/*
 * Stores and reads library item data keyed by item id and content key; putting takes the data as a
 * stream, cancellably, and reading yields a stream or none.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public interface ILibraryItemStorage
{
    ValueTask PutLibraryItem(LibraryItemId id, LibraryItemContentKey contentKey, Stream dataStream, CancellationToken cancellationToken);
    ValueTask<IMaybe<Stream>> GetLibraryItem(LibraryItemId id, LibraryItemContentKey contentKey);
    ValueTask<bool> ContainsLibraryItem(LibraryItemId id, LibraryItemContentKey contentKey);
}
