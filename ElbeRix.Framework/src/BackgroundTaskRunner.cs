/*
 * FireAndForget calls the work at once without awaiting; RunInBackground uses the thread pool.
 */
using ElbeRix.Framework.Util;

namespace ElbeRix.Framework;

public class BackgroundTaskRunner : IBackgroundTaskRunner
{
    public void FireAndForget(Func<Task> work) => work().CatchAndLog();

    public Task RunInBackground(Func<Task> work) => Task.Run(work);
}
