using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.CameraScanning;
using ElbeRix.Flow.Client.Presenter.Settings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// How the settings have grids shown. The settings hold no view mode (the settings screen offers only the
/// rows per page), so grids show as tables.
/// </summary>
public sealed class SettingsGridViewModeProvider : IGridViewModeProvider
{
    public SettingsGridViewModeProvider(ISettings settings) { }

    public GridViewMode GetViewMode() => GridViewMode.Table;
}
