namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.CameraScanning;

/// <summary>
/// Whether a grid shows as a table or as one record per row.
/// </summary>
public enum GridViewMode
{
    Table,
    Records
}
