/*
 * Records that hold inbox metadata: the latest refresh time with its tasks, and the running tasks.
 */
namespace Client.Core.Storage;

public record InboxMetadata(DateTimeOffset LatestRefresh, IReadOnlyList<InboxTaskMetadataDao> Tasks);

public record InboxRunningTasksMetadata(IReadOnlyList<RunningInboxTaskMetadataDao> RunningTasks);
