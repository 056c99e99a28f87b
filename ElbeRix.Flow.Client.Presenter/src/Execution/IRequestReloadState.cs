namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// Whether a reload of the running step was asked for.
/// </summary>
public interface IRequestReloadState;
