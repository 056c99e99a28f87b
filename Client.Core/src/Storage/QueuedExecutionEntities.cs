/*
 * Stored records for queued executions: one group per execution holding app metadata, preload
 * resource ids and its entries, each with status, timing, referenced treasures and failure fields.
 */
using System.Collections.Immutable;
using Client.Glossary;

namespace Client.Core.Storage;

public record QueuedExecutionGroupEntity(
    AppId AppId,
    AppVersion AppVersion,
    string FallbackAppName,
    IImmutableDictionary<AppId, AppVersion> ComponentVersions,
    IImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
    IImmutableList<QueuedExecutionEntity> QueuedExecutions,
    AppContentKey? AppContentKey = null
);

/// <summary>
/// Treasures is emptied and CompletedAt set when the manager marks an entry Completed or Skipped.
/// </summary>
public record QueuedExecutionEntity(
    QueuedExecutionId Id,
    string Name,
    StepId StartStepId,
    DateTimeOffset QueuedAt,
    DateTimeOffset? CompletedAt,
    QueuedExecutionEntityStatus Status,
    string? ErrorMessage,
    ImmutableHashSet<TreasureId> Treasures,
    PersistedFailureEntity? ErrorReason,
    string? ErrorDetails
);

public enum QueuedExecutionEntityStatus
{
    Pending,
    Completed,
    Skipped,
    Error
}
