namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Fullscreen;

/// <summary>
/// The presenter of a grid shown on the whole screen.
/// </summary>
public interface IGridFullscreenViewPresenter;
