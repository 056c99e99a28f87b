/*
 * Immutable task metadata records, optionally tied to an app version and execution; record
 * equality compares ReferencedBinaries by reference.
 */
using Client.Glossary;
using System.Collections.Generic;

namespace Client.Core;

public record InboxTaskMetadataDao(
    string Key,
    string Title,
    string Description,
    bool IsPriority,
    DateTimeOffset PlannedDate,
    IReadOnlySet<TreasureId> ReferencedBinaries);

public record RunningInboxTaskMetadataDao(
    AppVersion AppVersion,
    ExecutionId ExecutionId,
    InboxTaskMetadataDao Task);
