/*
 * Runs the queued items of one root execution one at a time, in stored order. Run loads the group,
 * asks GetNextRunnable for the next item, runs it through RunInternal and reloads the group from
 * storage. The status RunInternal writes is what moves the loop forward or stops it. Each item
 * runs as its own child execution: PrepareExecution builds it from the group's app data and the
 * item's stored environment, and cleanup removes it afterwards. CurrentlyRunningExecution and
 * RunningExecutionChanged let observers follow progress.
 */
using Client.Core.Execution;
using Client.Core.Failures;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class QueuedExecutionRunner(ExecutionId executionId, IExecutionService executionService, IExecutionStorageManager executionStorageManager, IQueuedExecutionStorageManager queuedExecutionStorageManager) : IQueuedExecutionRunner
{
	private readonly ExecutionId _executionId = executionId;
	private readonly IExecutionService _executionService = executionService;
	private readonly IExecutionStorageManager _executionStorageManager = executionStorageManager;
	private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager = queuedExecutionStorageManager;
	public IMaybe<(ExecutionId rootExecutionId, QueuedExecutionId queuedExecutionId)> CurrentlyRunningExecution { get; private set; } = new None<(ExecutionId, QueuedExecutionId)>();

	public event EventHandler<QueuedExecutionUpdate>? RunningExecutionChanged;

	public async Task Run(CancellationToken cancellationToken)
	{
		var queuedExecutionGroupM = await _queuedExecutionStorageManager.GetQueuedExecutionGroup(_executionId);
		QueuedExecutionId? previous = null;

		while (queuedExecutionGroupM.TryGetValue(out var queuedExecutionGroup) && GetNextRunnable(queuedExecutionGroup).TryGetValue(out var queuedExecution))
		{
			// An item coming back right after it ran means its status update did not take effect,
			// and the loop would repeat it endlessly, so this throws instead.
			if (previous == queuedExecution.Id)
			{
				throw new ProgrammerSanityException("Item was run twice in a row. This should never happen.");
			}
			await RunInternal(queuedExecutionGroup, queuedExecution, cancellationToken);
			// Reloading is needed because GetNextRunnable reads statuses from storage. For
			// example, with [Completed, Pending A, NotStarted B], A runs and is stored as
			// Completed, so B runs next. If A is stored as Error, the loop ends.
			queuedExecutionGroupM = await _queuedExecutionStorageManager.GetQueuedExecutionGroup(_executionId);
			previous = queuedExecution.Id;
		}
	}

	private async Task RunInternal(QueuedExecutionGroup group, QueuedExecution queuedExecution, CancellationToken cancellationToken)
	{
		CurrentlyRunningExecution = new Some<(ExecutionId, QueuedExecutionId)>((group.ExecutionId, queuedExecution.Id));
		// The Syncing status exists only on the copy sent to listeners; nothing is written to
		// storage here.
		RunningExecutionChanged?.Invoke(this, new QueuedExecutionUpdate(group, queuedExecution with { Status = QueuedExecutionStatus.Syncing }));
		// The child execution reuses the queued item's id value, so its storage and treasures are
		// keyed by that id.
		var queuedExecutionId = new ExecutionId(queuedExecution.Id.Value);

		try
		{
			var execution = await PrepareExecution(group, queuedExecution, queuedExecutionId);
			await execution.RunAsync(cancellationToken);
			var updated = await _queuedExecutionStorageManager.UpdateQueuedExecutionStatus(group.ExecutionId, queuedExecution.Id, QueuedExecutionStatus.Completed, null);
			RunningExecutionChanged?.Invoke(this, new QueuedExecutionUpdate(group, updated));
		}
		catch (Exception e)
		{
			// Every exception, including cancellation, marks the item Error, which stops later
			// items in this group on the next pass.
			var updated = await _queuedExecutionStorageManager.UpdateQueuedExecutionStatus(group.ExecutionId, queuedExecution.Id, QueuedExecutionStatus.Error, ToFailure(e));
			RunningExecutionChanged?.Invoke(this, new QueuedExecutionUpdate(group, updated));
		}
		finally
		{
			try
			{
				// Cleanup errors are swallowed so they cannot replace the status already stored
				// for the item.
				await _executionStorageManager.CleanupExecutionAndTreasures(queuedExecutionId);
			} catch {}

			CurrentlyRunningExecution = new None<(ExecutionId rootExecutionId, QueuedExecutionId queuedExecutionId)>();
		}
	}

	private static OperationFailure ToFailure(Exception exception)
	{
		// The first matching pattern decides the failure. Cancellation maps to a known Cancelled
		// reason, and any other unlisted type is wrapped as Unexpected.
		return exception switch
		{
			MachineWorkflowFailureException { Failure: var wff } => wff.ToOperationFailure(),
			OperationFailedException { OperationFailure: var operationFailure } => operationFailure,
			RemoteCallFailedException remoteCallFailed => remoteCallFailed.For(OperationKind.ExecuteMachineStep),
			OperationCanceledException => Failure(new FailureReason.Known(KnownReasonKind.Cancelled), exception),
			_ => Failure(new FailureReason.Unexpected(exception), exception),
		};

	}

	private static OperationFailure Failure(FailureReason reason, Exception exception)
	{
		return new OperationFailure(new OperationContext.Named(OperationKind.ExecuteMachineStep), reason, exception.ToFailureDetailsText());
	}

	private async Task<IMachineWorkflowExecution> PrepareExecution(QueuedExecutionGroup group, QueuedExecution queuedExecution, ExecutionId queuedExecutionId)
	{
		// The child treasurer is created for the child id and reads the root execution's vault
		// only through a read-only wrapper.
		var treasurer = await _executionStorageManager.CreateExecutionTreasurer(queuedExecutionId, group.PreloadResourceIdByVariableName, new ReadonlyTreasurer(await _executionStorageManager.GetTreasureVault(_executionId)));

		if (!(await _queuedExecutionStorageManager.GetEnvironment(group.ExecutionId, queuedExecution.Id, treasurer)).TryGetValue(out var environment))
		{
			// This exception is caught in RunInternal and stored as the item's Error failure.
			throw new ProgrammerSanityException($"No values stored for this execution ({queuedExecution.Id})");
		}
		// The workflow starts at the item's StartStepId and receives group.ExecutionId as its
		// root.
		return await _executionService.CreateMachineWorkflowExecutionFromStep(group.AppId, group.AppVersion, group.AppContentKey, queuedExecution.StartStepId, queuedExecutionId, environment, group.ComponentVersions, group.PreloadResourceIdByVariableName, treasurer, group.ExecutionId);
	}

	/// <summary>
	/// Only the first item that is not Completed matters: NotStarted or Pending (as the storage keeps
	/// new and retried items) is returned, while an Error or
	/// Syncing item stops the whole group so later items never run past it. An empty group yields
	/// None.
	/// </summary>
	private static IMaybe<QueuedExecution> GetNextRunnable(QueuedExecutionGroup group)
	{
		foreach (var queuedExecution in group.QueuedExecutions)
		{
			switch (queuedExecution.Status)
			{
				case QueuedExecutionStatus.NotStarted:
				case QueuedExecutionStatus.Pending: return new Some<QueuedExecution>(queuedExecution);
				case QueuedExecutionStatus.Error:
				case QueuedExecutionStatus.Syncing: return new None<QueuedExecution>();
			}
		}
		return new None<QueuedExecution>();
	}
}

/// <summary>
/// The group is the one loaded before the run, so its list still holds the item's earlier status.
/// </summary>
public record struct QueuedExecutionUpdate(QueuedExecutionGroup OldQueuedExecutionGroup, QueuedExecution UpdatedQueuedExecution);
