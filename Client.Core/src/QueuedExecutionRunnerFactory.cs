/*
 * Builds a runner for a given root execution id, handing the same three shared services to every
 * runner it creates.
 */
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core;

public class QueuedExecutionRunnerFactory(IExecutionService executionService, IExecutionStorageManager executionStorageManager, IQueuedExecutionStorageManager queuedExecutionStorageManager) : IQueuedExecutionRunnerFactory
{
	private readonly IExecutionService _executionService = executionService;
	private readonly IExecutionStorageManager _executionStorageManager = executionStorageManager;
	private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager = queuedExecutionStorageManager;

	/// <summary>
	/// A new runner is returned on every call, so runners never share their
	/// CurrentlyRunningExecution state.
	/// </summary>
	public IQueuedExecutionRunner Create(ExecutionId executionId)
		=> new QueuedExecutionRunner(executionId, _executionService, _executionStorageManager, _queuedExecutionStorageManager);
}
