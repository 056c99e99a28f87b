/*
 * Immutable record grouping the queued executions of one app version with its component versions,
 * preload resource ids by variable name, and content key.
 */
using System.Collections.Immutable;

using Client.Glossary;

namespace Client.Core;

public record QueuedExecutionGroup(
    ExecutionId ExecutionId,
    AppId AppId,
    AppVersion AppVersion,
    string FallbackAppName,
    IImmutableDictionary<AppId, AppVersion> ComponentVersions,
    IImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
    IImmutableList<QueuedExecution> QueuedExecutions,
    AppContentKey AppContentKey);
