/*
 * Links an inbox task's metadata to the execution running it.
 */
using Client.Glossary;

namespace Client.Core.Inbox;

public record RunningInboxTask(
    InboxTaskMetadata Metadata,
    ExecutionId ExecutionId);
