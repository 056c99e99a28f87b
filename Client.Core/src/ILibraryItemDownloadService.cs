/*
 * Fetches library item data within a package, by content key or, in the Transient form, by
 * version, each possibly absent; TryDownloadLibraryItem reports success as a bool instead.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface ILibraryItemDownloadService
{
    Task<IMaybe<Stream>> FetchLibraryItem(ApplicationPackageId packageId, LibraryItemId id, LibraryItemContentKey contentKey, CancellationToken cancellationToken);
    Task<IMaybe<Stream>> FetchLibraryItemTransient(ApplicationPackageId packageId, LibraryItemId id, LibraryItemVersion version, CancellationToken cancellationToken);
    Task<bool> TryDownloadLibraryItem(LibraryItemId id, LibraryItemContentKey contentKey, ApplicationPackageId packageId, CancellationToken cancellationToken);
}
