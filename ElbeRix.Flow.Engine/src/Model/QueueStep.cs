namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// Queues machine runs of this workflow, to be done later (offline-capable), and goes on.
/// </summary>
public sealed class QueueStep : WorkflowStep
{
    public IReadOnlyList<QueueEntry> Entries { get; init; } = [];
}
