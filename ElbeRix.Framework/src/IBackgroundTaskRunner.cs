namespace ElbeRix.Framework;

public interface IBackgroundTaskRunner
{
    /// <summary>
    /// Starts the work without waiting for it; a failure is logged, not thrown.
    /// </summary>
    void FireAndForget(Func<Task> work);

    /// <summary>
    /// Runs the work on the thread pool and returns its task.
    /// </summary>
    Task RunInBackground(Func<Task> work);
}
