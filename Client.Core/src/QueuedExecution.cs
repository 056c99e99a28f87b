/*
 * Immutable snapshot of one queued run: its start step, status, timestamps, optional failure and
 * treasure ids.
 */
using System.Collections.Immutable;
using Client.Core.Failures;
using Client.Glossary;

namespace Client.Core;

public record QueuedExecution(
	QueuedExecutionId Id,
	string Name,
	StepId StartStepId,
	DateTimeOffset QueuedAt,
	DateTimeOffset? CompletedAt,
	QueuedExecutionStatus Status,
	OperationFailure? Failure,
	ImmutableHashSet<TreasureId> Treasures);
