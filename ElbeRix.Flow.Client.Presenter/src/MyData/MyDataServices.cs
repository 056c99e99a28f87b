namespace ElbeRix.Flow.Client.Presenter.MyData;

/// <summary>
/// The queued work of an environment that waits to be synchronised.
/// </summary>
public interface ISyncWorkManager
{
    /// <summary>
    /// Raised when queued work changes: an item synced, failed, was retried or skipped.
    /// </summary>
    event EventHandler? SyncWorkChanged;

    /// <summary>
    /// Whether queued work still waits to reach the server, and whether any of it failed.
    /// </summary>
    Task<(bool Pending, bool Errored)> GetSyncWorkState();
}

/// <summary>
/// Schedules the checks for expired preloaded data.
/// </summary>
public interface IPreloadExpirationCheckScheduler
{
    /// <summary>
    /// Raised when a preloaded resource has just expired.
    /// </summary>
    event EventHandler? PreloadExpired;

    /// <summary>
    /// Plans the check for the next preloaded resource to expire, replacing the one planned before.
    /// </summary>
    void Schedule();
}
