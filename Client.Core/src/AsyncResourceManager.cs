using System.Collections.Concurrent;

namespace Client.Core;

/// <summary>
/// Manages async resource acquisition with automatic deduplication of concurrent requests for the same resource.
/// When multiple threads request the same resource simultaneously, only one acquisition operation is performed
/// and all threads share the same result.
/// </summary>
public class AsyncResourceManager<TKey>
{
	/// <summary>
	/// GetOrAdd may run its factory on several threads but stores one Lazy. ExecutionAndPublication
	/// then starts the stored task only once.
	/// </summary>
	private readonly ConcurrentDictionary<TKey, Lazy<Task<bool>>> _inProgressOperations = new();

	/// <summary>
	/// Processes a resource by checking if it already exists, and if not, processes it asynchronously.
	/// If multiple threads call this method for the same resource simultaneously, only one will
	/// perform the processing and the others will wait for and share the result.
	/// </summary>
	/// <param name="hasProcessedResource">Function to check if the resource already exists</param>
	/// <param name="processResource">Function to process the resource asynchronously</param>
	/// <param name="resourceId">Unique identifier for the resource to process</param>
	/// <param name="cancellationToken">Cancellation token for the processing operation</param>
	/// <returns>True if the resource was successfully processed or already exists; otherwise, false</returns>
	public async Task<bool> ProcessResourceAsync(
		Func<TKey, ValueTask<bool>> hasProcessedResource,
		Func<TKey, CancellationToken, Task<bool>> processResource,
		TKey resourceId,
		CancellationToken cancellationToken)
	{
		// Fast path that skips the dictionary entirely when the resource already exists.
		if (await hasProcessedResource(resourceId))
			return true;

		// Create or get existing Lazy wrapper for this resource ID
		var lazyTask = _inProgressOperations.GetOrAdd(resourceId, _ => new Lazy<Task<bool>>(
			() => ProcessResourceInternalAsync(hasProcessedResource, processResource, resourceId, cancellationToken),
			LazyThreadSafetyMode.ExecutionAndPublication));

		// WaitAsync lets each caller stop waiting on its own token. The shared operation only sees
		// the token of the caller whose Lazy was stored, and its cancellation or result reaches
		// every waiter.
		return await lazyTask.Value.WaitAsync(cancellationToken);
	}

	/// <summary>
	/// Checks if an operation is currently in progress for the given key.
	/// </summary>
	public bool IsResourceInProgress(TKey key) => _inProgressOperations.ContainsKey(key);

	/// <summary>
	/// Internal method that handles the actual acquisition logic
	/// </summary>
	private async Task<bool> ProcessResourceInternalAsync(
		Func<TKey, ValueTask<bool>> checkResourceExists,
		Func<TKey, CancellationToken, Task<bool>> acquireResource,
		TKey key,
		CancellationToken cancellationToken)
	{
		// Removing the entry lets later calls check again and retry after a false result or
		// exception. Callers already holding this Lazy still get its result.
		try
		{
			// Double-check inside the locked operation
			if (await checkResourceExists(key))
			{
				return true;
			}

			return await acquireResource(key, cancellationToken);
		}
		finally
		{
			_inProgressOperations.TryRemove(key, out _);
		}
	}
}
