/*
 * Serves queued execution groups from storage and overlays live runner state, so that the item a
 * running runner is working on reads as Syncing instead of its stored status. Retry and skip write
 * a new status through the storage manager, raise the item and group change events, then hand the
 * group back to the scheduler. The service follows the scheduler's current runner through
 * OngoingRunnerChanged and republishes that runner's RunningExecutionChanged updates as the same
 * two events. Dispose detaches the service from the scheduler.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class QueuedExecutionService : IQueuedExecutionService, IDisposable
{
    /// <summary>
    /// Source of runner changes, and where groups are queued again after a retry or skip.
    /// </summary>
    private readonly IQueuedExecutionScheduler _scheduler;
    
    private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;
    /// <summary>
    /// Runner whose running item is overlaid as Syncing, or null when the scheduler reports none;
    /// only OnRunnerChanged assigns it.
    /// </summary>
    private IQueuedExecutionRunner _runner;

    public QueuedExecutionService(
        IQueuedExecutionScheduler scheduler, 
        IQueuedExecutionStorageManager queuedExecutionStorageManager)
    {
        _scheduler = scheduler;
        _queuedExecutionStorageManager = queuedExecutionStorageManager;

        _scheduler.OngoingRunnerChanged += OnRunnerChanged;
        
        // Initialize from scheduler's current runner if one is already running
        OnRunnerChanged(this, new OngoingRunnerChangedEventArgs(_scheduler.CurrentlyOngoingRunner));
    }

    public event EventHandler<QueuedExecution>? QueuedExecutionChanged;
    public event EventHandler<QueuedExecutionGroup>? QueuedExecutionGroupChanged;


    /// <summary>
    /// Marks one item Pending, publishes the item and then its group, and asks the scheduler to
    /// queue the whole group again; the group event is skipped if the group is no longer found.
    /// </summary>
    public async Task RetryQueuedExecution(
        QueuedExecutionId queuedExecutionId, 
        ExecutionId executionId)
    {
        var queuedExecution = await _queuedExecutionStorageManager.UpdateQueuedExecutionStatus(
            executionId,
            queuedExecutionId,
            QueuedExecutionStatus.Pending
        );
        QueuedExecutionChanged?.Invoke(this, queuedExecution);

        // Reading through GetQueuedExecutionGroup rather than storage means the published group
        // carries the Syncing overlay when one of its items is running.
        var queuedExecutionGroupMaybe = await GetQueuedExecutionGroup(executionId);
        if (queuedExecutionGroupMaybe.TryGetValue(out var queuedExecutionGroup))
        {
            QueuedExecutionGroupChanged?.Invoke(this, queuedExecutionGroup);
        }
        
        _scheduler.QueueExecutionGroup(executionId);
    }

    /// <summary>
    /// Follows the same sequence as retry but with Skipped, and the group is still handed to the
    /// scheduler afterwards.
    /// </summary>
    public async Task SkipQueuedExecution(
        QueuedExecutionId queuedExecutionId, 
        ExecutionId executionId)
    {
        var queuedExecution = await _queuedExecutionStorageManager.UpdateQueuedExecutionStatus(
            executionId,
            queuedExecutionId,
            QueuedExecutionStatus.Skipped
        );
        QueuedExecutionChanged?.Invoke(this, queuedExecution);

        var queuedExecutionGroupMaybe = await GetQueuedExecutionGroup(executionId);
        if (queuedExecutionGroupMaybe.TryGetValue(out var queuedExecutionGroup))
        {
            QueuedExecutionGroupChanged?.Invoke(this, queuedExecutionGroup);
        }
        
        _scheduler.QueueExecutionGroup(executionId);
    }

    /// <summary>
    /// With no runner or nothing running, the storage stream is returned unchanged; otherwise it is
    /// wrapped so the overlay is applied lazily as groups are enumerated.
    /// </summary>
    public IAsyncEnumerable<QueuedExecutionGroup> GetAllQueuedExecutionGroups()
    {
        var persisted = _queuedExecutionStorageManager.GetAllQueuedExecutionGroups();

        // runningExecution is a pair: Item1 is the execution id and Item2 the queued item id; it
        // is read once here, not per group.
        if (_runner == null || !_runner.CurrentlyRunningExecution.TryGetValue(out var runningExecution))
        {
            return persisted;
        }

        return SetItemStatusToSyncing(persisted, runningExecution.Item1, runningExecution.Item2);
    }

    /// <summary>
    /// Only a group whose ExecutionId matches and that contains the running item is rebuilt; for
    /// example, with (E1, Q2) running, Q2 in group E1 becomes Syncing and every other group passes
    /// through as stored.
    /// </summary>
    private static async IAsyncEnumerable<QueuedExecutionGroup> SetItemStatusToSyncing(
        IAsyncEnumerable<QueuedExecutionGroup> queuedExecutionGroups, 
        ExecutionId runningExecutionId,
        QueuedExecutionId runningQueuedExecutionId)
    {
        await foreach (var queuedExecutionGroup in queuedExecutionGroups)
        {
            var runningQueuedExecution = queuedExecutionGroup.QueuedExecutions
                .FirstOrDefault(x => x.Id == runningQueuedExecutionId);

            if (queuedExecutionGroup.ExecutionId == runningExecutionId && runningQueuedExecution != null)
            {
                yield return UpdateItemInQueuedExecutionGroup(
                    queuedExecutionGroup, 
                    runningQueuedExecution with { Status = QueuedExecutionStatus.Syncing });
            }
            else
            {
                yield return queuedExecutionGroup;    
            }
        }
    }

    /// <summary>
    /// Applies the same overlay to one group; if the running execution belongs to another id, the
    /// stored value is returned as is.
    /// </summary>
    public async Task<IMaybe<QueuedExecutionGroup>> GetQueuedExecutionGroup(ExecutionId executionId)
    {
        var persisted = await _queuedExecutionStorageManager.GetQueuedExecutionGroup(executionId);
        
        if (_runner == null
            || !_runner.CurrentlyRunningExecution.TryGetValue(out var runningExecution)
            || runningExecution.Item1 != executionId)
        {
            return persisted;
        }
        
        if (!persisted.TryGetValue(out var queuedExecutionGroup))
        {
            return new None<QueuedExecutionGroup>();
        }

        var queuedExecution = queuedExecutionGroup.QueuedExecutions
            .FirstOrDefault(x => x.Id == runningExecution.Item2);
        // The running item id may be absent from the stored group; the group is then returned
        // without changes.
        if (queuedExecution == null)
        {
            return new Some<QueuedExecutionGroup>(queuedExecutionGroup);
        }

        var updatedQueuedExecutionGroup = UpdateItemInQueuedExecutionGroup(
            queuedExecutionGroup,
            queuedExecution with { Status = QueuedExecutionStatus.Syncing });
            
        return new Some<QueuedExecutionGroup>(updatedQueuedExecutionGroup);
    }

    /// <summary>
    /// A present runner becomes _runner and gets the handler attached; an empty value detaches the
    /// current runner and clears the field.
    /// </summary>
    private void OnRunnerChanged(object? sender, OngoingRunnerChangedEventArgs e)
    {
        if (e.NewOngoingRunner.TryGetValue(out var newRunner))
        {
            _runner = newRunner;
            _runner.RunningExecutionChanged += OnRunningExecutionChanged;
        }
        else if (_runner != null)
        {
            _runner.RunningExecutionChanged -= OnRunningExecutionChanged;
            _runner = null;
        }
    }

    /// <summary>
    /// Returns a copy of the group with the item at the matching id's position replaced; SetItem
    /// yields a new collection, which is assigned through with.
    /// </summary>
    private static QueuedExecutionGroup UpdateItemInQueuedExecutionGroup(
        QueuedExecutionGroup queuedExecutionGroup, 
        QueuedExecution queuedExecution)
    {
        var index = queuedExecutionGroup.QueuedExecutions.FirstIndexWhere(x => x.Id == queuedExecution.Id);
        // A missing id is treated as a programming error, not as a no-op.
        if (index < 0)
        {
            throw new ProgrammerSanityException(
                "Failed to find existing queued execution item in group");
        }

        var newQueuedExecutions = queuedExecutionGroup.QueuedExecutions.SetItem(index, queuedExecution);
        return queuedExecutionGroup with { QueuedExecutions = newQueuedExecutions };
    }

    /// <summary>
    /// Builds the new group from the update's old group plus the updated item, then raises the item
    /// event before the group event.
    /// </summary>
    private void OnRunningExecutionChanged(object? sender, QueuedExecutionUpdate queuedExecutionUpdate)
    {
        // Update with new QueuedExecutionGroup
        var updatedQueuedExecutionGroup = UpdateItemInQueuedExecutionGroup(
            queuedExecutionUpdate.OldQueuedExecutionGroup,
            queuedExecutionUpdate.UpdatedQueuedExecution);
        
        QueuedExecutionChanged?.Invoke(this, queuedExecutionUpdate.UpdatedQueuedExecution);
        QueuedExecutionGroupChanged?.Invoke(this, updatedQueuedExecutionGroup);
    }

    /// <summary>
    /// Detaches from the scheduler so OnRunnerChanged is no longer called; the disposing false path
    /// has nothing to release.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _scheduler.OngoingRunnerChanged -= OnRunnerChanged;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
