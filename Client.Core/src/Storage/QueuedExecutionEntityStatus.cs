/*
 * Enumerates a queued execution's status: pending, completed, error or skipped.
 */
namespace Client.Core.Storage;

public enum QueuedExecutionEntityStatus
{
    Pending,
    Completed,
    Error,
    Skipped,
}
