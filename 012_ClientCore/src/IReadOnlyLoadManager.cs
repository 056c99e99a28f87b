using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IReadOnlyLoadManager<TId>
{
    void SubscribeToAllDownloadStatusChanges(Action<TId, IMaybe<Exception>> callback);
    void SubscribeToDownloadStatusChanged(TId id, Action<IMaybe<Exception>> callback);
    void UnsubscribeToDownloadStatusChanged(TId id);
    void SubscribeToHasFinishedDownloading(Action<bool> callback);
    bool IsDownloading(TId id);
    bool IsDownloading();
}
