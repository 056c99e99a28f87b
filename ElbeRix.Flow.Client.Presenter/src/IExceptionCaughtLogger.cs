namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// Records an exception that was caught and handled, so it is not lost.
/// </summary>
public interface IExceptionCaughtLogger
{
    void Caught(Exception exception);
}
