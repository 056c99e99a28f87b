/*
 * Writes inbox tasks and their refresh time through an inbox treasurer, and tracks running tasks
 * by execution id. It also clears stored inbox data entirely or for a single app version.
 */
using Client.Core.Inbox;
using Client.Glossary;

namespace Client.Core.Storage;

public interface IInboxStorageWriter
{
    ValueTask WriteTasks(
        AppVersionReference inboxAppReference,
        DateTimeOffset latestRefresh,
        IReadOnlyList<InboxTask> tasks,
        IInboxTreasurer treasurer);
    ValueTask AddRunningTask(AppVersionReference inboxAppReference, InboxTaskMetadata task, ExecutionId executionId);
    ValueTask<IInboxTreasurer> CreateInboxTaskTreasurer(AppVersionReference inboxAppReference);
    ValueTask Clear();
    ValueTask ClearForVersion(AppVersionReference inboxAppReference);
    ValueTask RemoveRunningTask(AppId inboxAppId, ExecutionId executionId);
}
