namespace ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

/// <summary>
/// The work behind a presenter's On* member: a view starts it and goes on; ExecuteAsync lets a
/// caller wait for it. A started action's failure goes to the handler the factory was given.
/// </summary>
public class PresenterAction(Func<Task> run, Action<Exception> failed) : IStartableCommand
{
    public void Start() => Observe(ExecuteAsync(), failed);

    public Task ExecuteAsync() => run();

    /// <summary>
    /// The same work with the mask shown while it runs.
    /// </summary>
    public PresenterActionInLoadMask InLoadMask(ILoadMask loadMask) => new(this, loadMask, failed);

    internal static async void Observe(Task task, Action<Exception> failed)
    {
        try
        {
            await task;
        }
        catch (Exception exception)
        {
            failed(exception);
        }
    }
}

public class PresenterAction<T>(Func<T, Task> run, Action<Exception> failed)
{
    public void Start(T argument) => PresenterAction.Observe(run(argument), failed);

    public Task ExecuteAsync(T argument) => run(argument);
}

public class PresenterAction<T1, T2>(Func<T1, T2, Task> run, Action<Exception> failed)
{
    public void Start(T1 first, T2 second) => PresenterAction.Observe(run(first, second), failed);

    public Task ExecuteAsync(T1 first, T2 second) => run(first, second);
}
