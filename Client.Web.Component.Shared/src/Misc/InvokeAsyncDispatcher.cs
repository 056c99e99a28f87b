/*
 * Forwards actions to a dispatcher function supplied through SetDispatcher, which must be called
 * first; until then InvokeAsync, and Run through it, throw InvalidOperationException.
 */
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Misc;

public class InvokeAsyncDispatcher : IUIThreadRunner
{
    private Func<Action,Task>? _dispatcherAsync;

    public void SetDispatcher(Func<Action, Task> invokeAsync)
    {
        _dispatcherAsync = invokeAsync;
    }

    public Task InvokeAsync(Action action)
    {
        var task = _dispatcherAsync?.Invoke(action);
        return task ?? throw new InvalidOperationException("The renderer dispatcher has not been set.");
    }

    public void Run(Action action)
    {
        InvokeAsync(action);
    }
}
