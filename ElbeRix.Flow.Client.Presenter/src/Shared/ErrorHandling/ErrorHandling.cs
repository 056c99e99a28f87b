namespace ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;

/// <summary>
/// Hands a failure to the handler of its consequence.
/// </summary>
public interface IErrorDispatcher
{
    void Dispatch(Exception exception);
}

/// <summary>
/// Runs work and catches what it throws.
/// </summary>
public interface IExceptionCatcher
{
    /// <summary>
    /// What the work throws is recorded and thrown again as the exception that present makes of it.
    /// </summary>
    Task<T> Catch<T>(Func<Task<T>> work, Func<Exception, Exception> present);
}
