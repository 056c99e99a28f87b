namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// The span of one control out of twelve grid columns.
/// </summary>
public enum ControlWidth
{
    Three = 3,
    Four = 4,
    Six = 6,
    Twelve = 12
}
