using Client.Core;
using ElbeRix.Flow.Client.Presenter.MyData;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// The queued work of the environment over Client.Core's queued-execution service.
/// </summary>
public sealed class SyncWorkManager : ISyncWorkManager, IDisposable
{
    private readonly IQueuedExecutionService _queuedExecutionService;

    public SyncWorkManager(IQueuedExecutionService queuedExecutionService)
    {
        _queuedExecutionService = queuedExecutionService;
        _queuedExecutionService.QueuedExecutionGroupChanged += OnGroupChanged;
    }

    public event EventHandler? SyncWorkChanged;

    public async Task<(bool Pending, bool Errored)> GetSyncWorkState()
    {
        var statuses = await _queuedExecutionService.GetAllQueuedExecutionGroups()
            .SelectMany(group => group.QueuedExecutions.Select(item => item.Status).ToAsyncEnumerable())
            .ToListAsync();
        return (statuses.Any(status => status is QueuedExecutionStatus.NotStarted or QueuedExecutionStatus.Pending or QueuedExecutionStatus.Syncing),
            statuses.Contains(QueuedExecutionStatus.Error));
    }

    private void OnGroupChanged(object? sender, QueuedExecutionGroup group) => SyncWorkChanged?.Invoke(this, EventArgs.Empty);

    public void Dispose() => _queuedExecutionService.QueuedExecutionGroupChanged -= OnGroupChanged;
}
