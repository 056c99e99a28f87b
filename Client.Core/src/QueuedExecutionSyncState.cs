using Client.Core;
using ElbeRix.Framework.Util;

namespace Client.Core;

/// <summary>
/// Implements <see cref="IQueuedExecutionSyncState"/> by subscribing to a
/// <see cref="IQueuedExecutionScheduler"/>'s <c>OngoingRunnerChanged</c> event.
/// </summary>
public sealed class QueuedExecutionSyncState : IQueuedExecutionSyncState, IDisposable {
	private readonly Lock _lock = new();
	private IQueuedExecutionScheduler? _scheduler;
	private volatile bool _isSyncing;
	private bool _disposed;

	/// <inheritdoc/>
	public bool IsSyncing => _isSyncing;

	/// <summary>
	/// Wires the sync state to an already-constructed scheduler instance. Call once.
	/// </summary>
	public void Connect(IQueuedExecutionScheduler scheduler) {
		using var @lock = _lock.EnterScope();
		if (_scheduler is not null) {
			throw new InvalidOperationException("Sync state is already connected to a scheduler.");
		}

		_scheduler = scheduler;
		_scheduler.OngoingRunnerChanged += OnRunnerChanged;
		// Reads the current runner after subscribing, so the flag starts right even before the
		// first event.
		_isSyncing = _scheduler.CurrentlyOngoingRunner.IsSome();
	}

	private void OnRunnerChanged(object? sender, OngoingRunnerChangedEventArgs e) {
		using var @lock = _lock.EnterScope();
		// Drops events that arrive after disposal so IsSyncing stays false.
		if (_disposed) {
			return;
		}
		_isSyncing = e.NewOngoingRunner.IsSome();
	}

	public void Dispose() {
		using var @lock = _lock.EnterScope();
		if (_disposed) {
			return;
		}
		_disposed = true;
		if (_scheduler is not null) {
			_scheduler.OngoingRunnerChanged -= OnRunnerChanged;
		}

		_scheduler = null;
		// After disposal IsSyncing always reports false.
		_isSyncing = false;
	}
}
