namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// What every view can be told: the session has ended and the login view is next.
/// </summary>
public interface IView
{
    void TransitionToLoginView();
}
