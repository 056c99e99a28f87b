namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// The presenter of one control of a user step; the step is told which of them has focus.
/// </summary>
public interface IControlPresenter
{
}

/// <summary>
/// What the controls of this client may do.
/// </summary>
[Flags]
public enum ControlPresenterModes
{
    LIVE = 1,
    PORTAL = 2,
    INSTALLATION_SELECTION = 4,
    ERROR_CATCHER = 8,
    NAV_APP_TITLE_SUPPORT = 16,
    BLUETOOTH_DEVICE = 32
}
