/*
 * Records for one queued execution as persisted: its identity, start step, timing, status and
 * treasures, plus an optional structured failure whose reported errors keep an optional numeric
 * code.
 */
using System;
using System.Collections.Immutable;
using Client.Glossary;

namespace Client.Core.Storage;

public record QueuedExecutionEntity(
	QueuedExecutionId Id,
	string Name,
	StepId StartStepId,
	DateTimeOffset QueuedAt,
	DateTimeOffset? CompletedAt,
	QueuedExecutionEntityStatus Status,
	string ErrorMessage,
	ImmutableHashSet<TreasureId> Treasures,
	PersistedFailureEntity? ErrorReason = null,
	string? ErrorDetails = null);

/// <summary>
/// Structured failure stored next to the plain ErrorMessage and ErrorDetails strings, with every
/// field kept as text.
/// </summary>
public record PersistedFailureEntity(
	string ReasonKind,
	string WorkflowStepName,
	string OperationKind,
	string KnownReason,
	string Text,
	IImmutableList<PersistedReportedErrorEntity> Errors);

public record PersistedReportedErrorEntity(
	int? Code,
	string Message);
