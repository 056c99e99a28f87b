/*
 * Descriptive fields shown for an inbox task, including priority and paused flags.
 */
namespace Client.Core.Inbox;

public record InboxTaskMetadata(
    string Key,
    DateTimeOffset PlannedDate,
    string Title,
    string Description,
    bool IsPriority,
    bool IsPaused);
