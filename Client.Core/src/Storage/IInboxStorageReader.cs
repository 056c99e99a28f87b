/*
 * Reads cached inbox data for an inbox app version. This covers the latest refresh time, task
 * metadata, running tasks, and per-key task data loaded through a treasurer.
 */
using System.Text.Json.Nodes;
using Client.Core.Inbox;
using Client.Glossary;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core.Storage;

public interface IInboxStorageReader
{
    ValueTask<IMaybe<DateTimeOffset>> GetLatestRefreshed(AppVersionReference inboxAppReference);

    ValueTask<IMaybe<IReadOnlyList<InboxTaskMetadata>>> GetTasks(AppVersionReference inboxAppReference);

    /// <summary>
    /// Running tasks are looked up by app id alone, not by app version.
    /// </summary>
    ValueTask<IReadOnlyList<RunningInboxTask>> GetRunningTasks(AppId inboxId);

    ValueTask<bool> HasRunningTask(AppVersionReference inboxAppReference);

    ValueTask<IMaybe<Value>> GetTaskData(
        AppVersionReference inboxAppReference,
        string key,
        ElbeRix.Flow.Engine.Runtime.Data.ITreasurer treasurer);
}
