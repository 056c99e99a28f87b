/*
 * Pairs an inbox task's descriptive metadata with its runtime value.
 */
using Engine.Scripting2.Runtime;

namespace Client.Core.Inbox;

public record InboxTask(
    InboxTaskMetadata Metadata,
    Value Value);
