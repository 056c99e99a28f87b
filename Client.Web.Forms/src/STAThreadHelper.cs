/*
 * Runs an async function on the thread that owns a control and gives its result, or its exception,
 * back to the caller. When the caller is on another thread, the work is posted with BeginInvoke
 * and a TaskCompletionSource carries the outcome back; otherwise the function runs inline.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Client.Web.Forms;

public static class STAThreadHelper
{
    public static async Task<TResult> RunOnParentThreadAsync<TResult>(
        Control parent,
        Func<Task<TResult>> func)
    {
        var tcs = new TaskCompletionSource<TResult>();

        if (parent.InvokeRequired)
        {
            // BeginInvoke cannot await this async lambda, so every exception is caught inside and
            // handed to the TaskCompletionSource instead of escaping on the UI thread.
            parent.BeginInvoke(new System.Action(async () =>
            {
                try
                {
                    var result = await func();

                    tcs.TrySetResult(result);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            }));
        }
        else
        {
            try
            {
                var result = await func();

                tcs.TrySetResult(result);
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }
        }

        return await tcs.Task;
    }
}
