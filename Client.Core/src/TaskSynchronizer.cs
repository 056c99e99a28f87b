/*
 * Shares one running task among concurrent RunTask callers. The first caller registers the
 * operation's task under a semaphore, later callers get that same task, and the task clears itself
 * when the operation succeeds or throws.
 */
namespace Client.Core;

public class TaskSynchronizer<T>
{
    private readonly SemaphoreSlim _registrationSemaphore = new(1, 1);
    private Task<T>? _currentTask;

    public Task<T> RunTask(Func<Task<T>> task)
    {
        var unwrapTask = GetOrAddInternal(task);
        // Unwrap flattens the task-of-task from registration into the shared operation's result or
        // exception.
        return unwrapTask.Unwrap();
    }

    private async Task<Task<T>> GetOrAddInternal(Func<Task<T>> operation)
    {
        await _registrationSemaphore.WaitAsync();
        try
        {
            if (_currentTask is not null)
            {
                return _currentTask;
            }

            return _currentTask = PerformOperation(operation);
        }
        finally
        {
            _registrationSemaphore.Release();
        }
    }

    private async Task<T> PerformOperation(Func<Task<T>> operation)
    {
        try
        {
            var response = await operation();
            await RemoveOperationState();
            return response;
        }
        catch
        {
            // Clearing before rethrowing lets the next call retry instead of receiving the failed
            // task.
            await RemoveOperationState();
            throw;
        }
    }

    private async Task RemoveOperationState()
    {
        await _registrationSemaphore.WaitAsync();
        try
        {
            _currentTask = null;
        }
        finally
        {
            _registrationSemaphore.Release();
        }
    }
}
