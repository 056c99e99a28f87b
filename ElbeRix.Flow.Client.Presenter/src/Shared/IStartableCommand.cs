namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Something that can be set going without waiting for it, such as a dialog's continuation.
/// </summary>
public interface IStartableCommand
{
    void Start();
}
