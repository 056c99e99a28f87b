/*
 * Awaits work, logs any exception it throws, then throws whatever present turns that exception
 * into.
 */
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;

public class ExceptionCatcher(IExceptionCaughtLogger exceptionCaughtLogger) : IExceptionCatcher
{
    public async Task<T> Catch<T>(Func<Task<T>> work, Func<Exception, Exception> present)
    {
        try
        {
            return await work();
        }
        catch (Exception exception)
        {
            // Logging comes before the mapping, so the log records the original exception.
            exceptionCaughtLogger.Caught(exception);
            throw present(exception);
        }
    }
}
