/*
 * Queues root execution ids and hands them one by one to runners on the thread pool. Processing
 * continues only while new runs are allowed and the network reports StableOnline. Enqueuing,
 * re-enabling runs or a network status change each trigger another attempt. The queue,
 * _canStartNewRuns and CurrentlyOngoingRunner are shared between these triggers and the processing
 * loop.
 */
using System.Collections.Concurrent;
using Client.Core.Network;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class QueuedExecutionScheduler : IQueuedExecutionScheduler, IDisposable
{
    private readonly ConcurrentQueue<ExecutionId> _executionQueue = new();
	private readonly SemaphoreSlim _processingLock = new(1);
	private readonly IQueuedExecutionRunnerFactory _runnerFactory;
	private readonly IInternetStatusProvider _internetStatusProvider;
	private readonly ICancellationStateQuerist _cancellationStateQuerist;
	private bool _canStartNewRuns = true;
	public IMaybe<IQueuedExecutionRunner> CurrentlyOngoingRunner { get; private set; } = new None<IQueuedExecutionRunner>();
	public event EventHandler<OngoingRunnerChangedEventArgs>? OngoingRunnerChanged;

	public QueuedExecutionScheduler(IQueuedExecutionRunnerFactory runnerFactory, IInternetStatusProvider internetStatusProvider, ICancellationStateQuerist cancellationStateQuerist)
	{
		_runnerFactory = runnerFactory;
		_internetStatusProvider = internetStatusProvider;
		_cancellationStateQuerist = cancellationStateQuerist;
		_internetStatusProvider.StatusChanged += OnOnlineStatusChanged;
	}

	public void QueueExecutionGroup(ExecutionId executionId)
	{
		_executionQueue.Enqueue(executionId);
		TryStartProcessingQueue();
	}

	public void SetCanStartQueuedRuns(bool canStartQueuedRuns)
	{
		_canStartNewRuns = canStartQueuedRuns;
		if (_canStartNewRuns)
		{
			TryStartProcessingQueue();
		}
	}

	/// <summary>
	/// Only waiting ids are dropped; a runner already in progress keeps going.
	/// </summary>
	public void ClearQueue() => _executionQueue.Clear();

	private async Task TryStartProcessingQueue()
	{
		// This check runs without the lock, so it can skip early, but concurrent callers may still
		// both reach the lock.
		if (!_canStartNewRuns || CurrentlyOngoingRunner.IsSome() || _executionQueue.IsEmpty)
		{
			return;
		}

		// The semaphore lets only one loop run at a time. A waiting caller runs the loop again
		// afterwards and takes whatever is still queued.
		await _processingLock.WaitAsync();
		try
		{
			await Task.Run(async () =>
			{
				// When runs are disabled or the network goes offline, the remaining ids stay
				// queued until the next trigger.
				while (_canStartNewRuns && _internetStatusProvider.GetCurrentStatus() == NetworkStatus.StableOnline && _executionQueue.TryDequeue(out var executionId))
				{
					await ProcessQueueItem(executionId);
				}
			}, _cancellationStateQuerist.GetToken());
		}
		finally { _processingLock.Release(); }
	}

	private async Task ProcessQueueItem(ExecutionId executionId)
	{
		var runner = _runnerFactory.Create(executionId);

		CurrentlyOngoingRunner = new Some<IQueuedExecutionRunner>(runner);
		OngoingRunnerChanged?.Invoke(this, new OngoingRunnerChangedEventArgs(new Some<IQueuedExecutionRunner>(runner)));
		try
		{
			await runner.Run(_cancellationStateQuerist.GetToken());
		}
		catch { /*Not much we can do here.*/ }

		// Listeners receive None while CurrentlyOngoingRunner still holds the finished runner.
		OngoingRunnerChanged?.Invoke(this, new OngoingRunnerChangedEventArgs(new None<IQueuedExecutionRunner>()));
		CurrentlyOngoingRunner = new None<IQueuedExecutionRunner>();
	}

	private void OnOnlineStatusChanged(object? sender, NetworkStatus e) => _ = TryStartProcessingQueue();

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Unsubscribing prevents network changes from starting processing after the semaphore
			// is disposed.
			_internetStatusProvider.StatusChanged -= OnOnlineStatusChanged;
			_processingLock.Dispose();
		}
	}
}

public class OngoingRunnerChangedEventArgs(IMaybe<IQueuedExecutionRunner> newOngoingRunner) : EventArgs
{
	public IMaybe<IQueuedExecutionRunner> NewOngoingRunner { get; } = newOngoingRunner;
}
