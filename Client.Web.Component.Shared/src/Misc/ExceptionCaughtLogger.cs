/*
 * Writes a caught exception's stack trace and then its message to the console, without rethrowing.
 */
using System.Diagnostics;
using ElbeRix.Flow.Client.Presenter;

namespace Client.Web.Component.Shared.Misc;

public class ExceptionCaughtLogger : IExceptionCaughtLogger
{
    public void Caught(Exception exception)
    {
        System.Console.WriteLine(exception.StackTrace);
        System.Console.WriteLine(exception.Message.ToString());
    }
}
