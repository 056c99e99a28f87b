/*
 * Read-only view of downloads keyed by id: per-id or overall downloading state, and callbacks on
 * status changes carrying an optional exception.
 */
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IReadOnlyLoadManager<TId>
{
    void SubscribeToAllDownloadStatusChanges(Action<TId, IMaybe<Exception>> callback);
    bool IsDownloading(TId id);
    bool IsDownloading();
}
