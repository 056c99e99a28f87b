namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Removes the stored data that is no longer needed, then runs the callback set.
/// </summary>
public interface ICleanupService
{
    void SetAfterCleanCallback(Action callback);

    void Clean();
}
