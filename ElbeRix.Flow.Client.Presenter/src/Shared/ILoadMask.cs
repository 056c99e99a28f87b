namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// A busy indicator that is shown while work runs and hidden when it ends.
/// </summary>
public interface ILoadMask
{
    void Show();
    void Hide();
}
