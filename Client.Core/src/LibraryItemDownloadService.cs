/*
 * Downloads library items from the cloud, either into local storage, with the resource manager
 * coordinating work per composite key, or into a transient in-memory copy. Both paths go through
 * WithLibraryItemStream, which issues the request and runs a callback on the response body before
 * disposing the response. Failures other than cancellation surface as None or false instead of
 * exceptions.
 */
using Client.Core.Execution;
using Client.Core.Failures;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class LibraryItemDownloadService(
    ILibraryItemStorage libraryItemStorage,
    IRemoteChannel remoteChannel,
    ICloudRequests cloudRequests,
    AsyncResourceManager<LibraryDownloadCompositeKey> resourceManager)
    : ILibraryItemDownloadService
{
    private readonly ILibraryItemStorage _libraryItemStorage = libraryItemStorage;
    private readonly IRemoteChannel _remoteChannel = remoteChannel;
    private readonly ICloudRequests _cloudRequests = cloudRequests;
    private readonly AsyncResourceManager<LibraryDownloadCompositeKey> _resourceManager = resourceManager;

    public async Task<IMaybe<Stream>> FetchLibraryItem(
        ApplicationPackageId packageId,
        LibraryItemId id,
        LibraryItemContentKey contentKey,
        CancellationToken cancellationToken)
    {
        try
        {
            // When TryDownloadLibraryItem reports true the item is read from local storage; false
            // yields None, as does any failure except cancellation, which is rethrown.
            return await TryDownloadLibraryItem(id, contentKey, packageId, cancellationToken)
                ? await _libraryItemStorage.GetLibraryItem(id, contentKey)
                : new None<Stream>();
        }
        catch (OperationCanceledException) { throw; }
        catch { return new None<Stream>(); }
    }

    public async Task<IMaybe<Stream>> FetchLibraryItemTransient(
        ApplicationPackageId packageId,
        LibraryItemId id,
        LibraryItemVersion version,
        CancellationToken cancellationToken)
    {
        try
        {
            return await WithLibraryItemStream(packageId,id,version,async (stream, ct) =>
            {
                // The response is disposed once this callback returns, so the body is copied into
                // memory and rewound to the start before being handed out.
                var memoryStream = new MemoryStream();
                await stream.CopyToAsync(memoryStream,ct);
                memoryStream.Position = 0;
                return (Stream)memoryStream;
            }, cancellationToken);

        }
        catch (OperationCanceledException) { throw; }
        catch { return new None<Stream>(); }

    }

    public async Task<bool> TryDownloadLibraryItem(LibraryItemId id, LibraryItemContentKey contentKey, ApplicationPackageId packageId, CancellationToken cancellationToken)
    {
        return await _resourceManager.ProcessResourceAsync(
            LibraryItemExists,
            DownloadLibraryItem,
            new LibraryDownloadCompositeKey(id,contentKey,packageId),
            cancellationToken);
    }

    private async ValueTask<bool> LibraryItemExists(LibraryDownloadCompositeKey compositeKey)
    {
        // A download already running for an equal key counts as not existing; storage is consulted
        // only when none is in progress.
        var resourceExists = !_resourceManager.IsResourceInProgress(compositeKey);
        if (resourceExists)
        {
            resourceExists = await _libraryItemStorage.ContainsLibraryItem(compositeKey.LibraryItemId, compositeKey.ContentKey);
        }
        return resourceExists;
    }

    private async Task<bool> DownloadLibraryItem(LibraryDownloadCompositeKey compositeKey, CancellationToken cancellationToken)
    {
        try
        {
            // True only when the request succeeded with content and the item was stored; a None
            // result, or any exception but cancellation, including the wrapped remote failure,
            // gives false.
            return (await WithLibraryItemStream(compositeKey.PackageId,compositeKey.LibraryItemId,compositeKey.ContentKey.Version,async(stream,ct) =>
            {
                await _libraryItemStorage.PutLibraryItem(compositeKey.LibraryItemId, compositeKey.ContentKey, stream, ct);
                return true;
            }, cancellationToken)).TryGetValue(out var success) && success;
        }
        catch (OperationCanceledException) { throw; }
        catch { return false; }

    }

    private async Task<IMaybe<TResult>> WithLibraryItemStream<TResult>(
        ApplicationPackageId packageId,
        LibraryItemId id,
        LibraryItemVersion version,
        Func<Stream,CancellationToken,Task<TResult>> process,
        CancellationToken cancellationToken)
    {
        RemoteResponse response;
        try
        {
            response = await _remoteChannel.Get(_cloudRequests.GetLibraryItem(packageId,id,version), cancellationToken);
        }
        catch (RemoteCallFailedException exception)
        {
            // Transport failures are rethrown as OperationFailedException tagged with the download
            // operation kind; callers in this class turn it into None or false.
            throw new OperationFailedException(exception.For(OperationKind.DownloadLibraryItem));
        }
        using(response)
        {
            // A non-success status or a response without content skips the callback and yields
            // None.
            return !response.IsSuccess || !response.Content.TryGetValue(out var stream)
                ? new None<TResult>()
                : new Some<TResult>(await process(stream,cancellationToken));
        }
    }

}

public readonly struct LibraryDownloadCompositeKey(
    LibraryItemId libraryItemId,
    LibraryItemContentKey contentKey,
    ApplicationPackageId packageId) : IEquatable<LibraryDownloadCompositeKey>
{
    public LibraryItemId LibraryItemId { get; } = libraryItemId;
    public LibraryItemContentKey ContentKey { get; } = contentKey;
    public ApplicationPackageId PackageId { get; } = packageId;

    /// <summary>
    /// Equality and hash use only the item id and the content key's CacheKey; PackageId is ignored,
    /// so the same item requested through two packages yields equal keys.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(LibraryItemId.Value,ContentKey.CacheKey);

    public bool Equals(LibraryDownloadCompositeKey other) => LibraryItemId == other.LibraryItemId && ContentKey.CacheKey == other.ContentKey.CacheKey;

    public override bool Equals(object? obj) => obj is LibraryDownloadCompositeKey key && Equals(key);

    public static bool operator == (LibraryDownloadCompositeKey left, LibraryDownloadCompositeKey right) => left.Equals(right);

    public static bool operator != (LibraryDownloadCompositeKey left, LibraryDownloadCompositeKey right) => !(left == right);
}
