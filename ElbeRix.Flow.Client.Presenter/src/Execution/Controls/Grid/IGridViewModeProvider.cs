using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.CameraScanning;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;

/// <summary>
/// Which way grids are shown.
/// </summary>
public interface IGridViewModeProvider
{
    GridViewMode GetViewMode();
}
