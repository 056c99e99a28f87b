using System.Diagnostics;

namespace ElbeRix.Framework.Util;

public static class TaskExtensions
{
    /// <summary>
    /// Lets a task run on without being awaited; its failure is logged instead of going unobserved.
    /// </summary>
    public static async void CatchAndLog(this Task task, bool continueOnCapturedContext = true)
    {
        try
        {
            await task.ConfigureAwait(continueOnCapturedContext);
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }
    }
}
