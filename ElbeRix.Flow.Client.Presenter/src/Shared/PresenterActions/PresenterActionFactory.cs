namespace ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

/// <summary>
/// Makes the actions a presenter offers as its On* members; every presenter is given one, so all
/// started actions report failures to the same place.
/// </summary>
public class PresenterActionFactory(Action<Exception> failed)
{
    public PresenterAction Create(Func<Task> run) => new(run, failed);

    public PresenterAction<T> Create<T>(Func<T, Task> run) => new(run, failed);

    public PresenterAction<T1, T2> Create<T1, T2>(Func<T1, T2, Task> run) => new(run, failed);
}
