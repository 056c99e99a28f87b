using System.Collections.Immutable;
using Client.Core;
using Client.Core.Failures;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

public interface ISyncWorkContentViewQuerist
{
    /// <summary>
    /// The app's title and the queued items of the execution, in the order they were queued.
    /// </summary>
    Task<(string AppTitle, ImmutableList<SyncWorkItem> Items)> GetSyncWork();

    /// <summary>
    /// Tells of every item of the execution whenever its group changes.
    /// </summary>
    void SubscribeItemChanges(Action<SyncWorkItem> changed);
}

public interface ISyncWorkContentViewMutator
{
    /// <summary>
    /// Queues the item to be sent again (with the rest of its execution's work).
    /// </summary>
    Task Retry(SyncWorkItem item);

    /// <summary>
    /// Gives up sending the item; its stored values are dropped.
    /// </summary>
    Task Skip(SyncWorkItem item);
}

/// <summary>
/// The queued work of one execution, over Client.Core's queued-execution service; a failed item
/// carries its failure in the user's words and its details.
/// </summary>
public class SyncWorkContentViewBridge(
    IClientStateContainer clientStateContainer,
    ExecutionId executionId,
    IQueuedExecutionService queuedExecutionService,
    FailureMessageFactory failureMessageFactory) : ISyncWorkContentViewQuerist, ISyncWorkContentViewMutator
{
    public async Task<(string AppTitle, ImmutableList<SyncWorkItem> Items)> GetSyncWork() =>
        (await queuedExecutionService.GetQueuedExecutionGroup(executionId)).Match(
            group => (SyncWorkStatuses.TitleOf(clientStateContainer, group), ToItems(group)),
            () => (string.Empty, ImmutableList<SyncWorkItem>.Empty));

    public void SubscribeItemChanges(Action<SyncWorkItem> changed) =>
        queuedExecutionService.QueuedExecutionGroupChanged += (_, group) =>
        {
            if (group.ExecutionId == executionId)
                ToItems(group).ForEach(changed);
        };

    public Task Retry(SyncWorkItem item) => queuedExecutionService.RetryQueuedExecution(item.QueuedExecutionId, executionId);

    public Task Skip(SyncWorkItem item) => queuedExecutionService.SkipQueuedExecution(item.QueuedExecutionId, executionId);

    private ImmutableList<SyncWorkItem> ToItems(QueuedExecutionGroup group) => group.QueuedExecutions
        .Select(item => new SyncWorkItem(
            item.Id,
            item.Name,
            SyncWorkStatuses.OfItem(item.Status),
            item.Failure.ToMaybe().Select(failure => failure.OperationContext is OperationContext.WorkflowStep step ? step.StepName : string.Empty)
                .Otherwise(string.Empty),
            item.Failure.ToMaybe().Select(failure => failureMessageFactory.Create(new OperationFailedException(failure)).Message),
            item.Failure.ToMaybe().Select(failure => failure.Details),
            item.QueuedAt))
        .ToImmutableList();
}
