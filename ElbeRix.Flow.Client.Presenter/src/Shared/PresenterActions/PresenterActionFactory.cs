using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;

namespace ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

/// <summary>
/// Makes the actions a presenter offers as its On* members; every presenter is given one, so all
/// started actions report failures to the same place. An action made with a load mask and an error
/// dispatcher runs on the presenter's side (off the view's thread), shows the mask while it runs and
/// hands what it throws to the dispatcher.
/// </summary>
public class PresenterActionFactory(Action<Exception> failed)
{
    public PresenterAction Create(Func<Task> run) => new(run, failed);

    public PresenterAction<T> Create<T>(Func<T, Task> run) => new(run, failed);

    public PresenterAction<T1, T2> Create<T1, T2>(Func<T1, T2, Task> run) => new(run, failed);

    public PresenterAction Create(ILoadMask loadMask, IErrorDispatcher errorDispatcher, Func<Task> run) =>
        new(() => Run(loadMask, errorDispatcher, run), failed);

    public PresenterAction<T> Create<T>(ILoadMask loadMask, IErrorDispatcher errorDispatcher, Func<T, Task> run) =>
        new(argument => Run(loadMask, errorDispatcher, () => run(argument)), failed);

    public PresenterAction<T1, T2> Create<T1, T2>(ILoadMask loadMask, IErrorDispatcher errorDispatcher, Func<T1, T2, Task> run) =>
        new((first, second) => Run(loadMask, errorDispatcher, () => run(first, second)), failed);

    private static async Task Run(ILoadMask loadMask, IErrorDispatcher errorDispatcher, Func<Task> run)
    {
        loadMask.Show();
        try
        {
            await Task.Run(run);
        }
        catch (Exception exception)
        {
            errorDispatcher.Dispatch(exception);
        }
        finally
        {
            loadMask.Hide();
        }
    }
}
