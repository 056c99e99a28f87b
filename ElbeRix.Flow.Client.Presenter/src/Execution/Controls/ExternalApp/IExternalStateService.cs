namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;

/// <summary>
/// Keeps what an external app hands back until the execution that launched it reads it.
/// </summary>
public interface IExternalStateService;
