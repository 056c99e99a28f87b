namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Runs work on the UI's thread, where views may be changed.
/// </summary>
public interface IUIThreadRunner
{
    Task InvokeAsync(Action action);
}
