/*
 * Holds one app version's queued executions together with component app versions, preload resource
 * ids by variable name, a fallback app name and an optional content key.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Framework;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage;

public record QueuedExecutionGroupEntity(
    AppId AppId,
    AppVersion AppVersion,
    string FallbackAppName,

    /// Key is Component-AppId
    IImmutableDictionary<AppId, AppVersion> ComponentVersions,

    // Key is Preload variable name (prefix not included)
    IImmutableDictionary<string, PreloadResourceId> PreloadResourceIdByVariableName,
    IImmutableList<QueuedExecutionEntity> QueuedExecutions,
    AppContentKey? AppContentKey
);
