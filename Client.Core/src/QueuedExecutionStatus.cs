/*
 * Lifecycle states of a queued execution, from not started through pending and syncing to
 * completed, skipped or error.
 */
namespace Client.Core;

public enum QueuedExecutionStatus
{
    NotStarted,
    Pending,
    Syncing,
    Completed,
    Skipped,
    Error,
}
