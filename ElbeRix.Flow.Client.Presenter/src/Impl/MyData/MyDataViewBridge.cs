using Client.Core;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// Whether the environment has apps that preload data and queued work to sync.
/// </summary>
public class MyDataViewBridge(IApplicationStateReader applicationStateReader, IQueuedExecutionStorageManager queuedExecutionStorageManager)
{
    public bool HasPreloadData() => applicationStateReader.GetClientContainer()
        .Bind(container => container.TryGetState())
        .Match(state => state.FindPreloadApps().Count > 0, () => false);

    public Task<bool> HasSyncWorkData() => queuedExecutionStorageManager.HasQueuedExecutionGroups();
}
