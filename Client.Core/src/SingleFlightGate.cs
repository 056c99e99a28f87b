/*
 * Runs at most one instance of an asynchronous operation at a time. Callers arriving while it runs
 * share its task, and the finished task clears the slot so the next call starts a new run.
 */
namespace Client.Core;

public class SingleFlightGate<T>
{
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    private Task<T>? _inFlightTask;

    public async Task<T> ExecuteAsync(Func<CancellationToken, Task<T>> operation, CancellationToken cancellationToken)
    {
        await _semaphore.WaitAsync(cancellationToken);
        Task<T> inFlightTask;
        try
        {
            // Only the first caller's token reaches the operation; a later caller's token cancels
            // only that caller's own wait below.
            _inFlightTask ??= CreateAndMonitorTask(operation, cancellationToken);
            inFlightTask = _inFlightTask;
        }
        finally
        {
            _semaphore.Release();
        }

        return await inFlightTask.WaitAsync(cancellationToken);
    }

    private async Task<T> CreateAndMonitorTask(Func<CancellationToken, Task<T>> operation, CancellationToken cancellationToken)
    {
        try
        {
            return await operation(cancellationToken);
        }
        finally
        {
            await _semaphore.WaitAsync(CancellationToken.None);
            try
            {
                _inFlightTask = null;
            }
            finally
            {
                _semaphore.Release();
            }
        }
    }
}
