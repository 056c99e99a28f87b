namespace ElbeRix.Flow.Client.Presenter.MyData;

/// <summary>
/// The queued work of an environment that waits to be synchronised.
/// </summary>
public interface ISyncWorkManager;

/// <summary>
/// Schedules the checks for expired preloaded data.
/// </summary>
public interface IPreloadExpirationCheckScheduler;
