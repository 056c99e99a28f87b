namespace ElbeRix.Flow.Client.Presenter.Execution.BLE.Status;

/// <summary>
/// The presenter of the Bluetooth status bar shown above a running step.
/// </summary>
public interface IBleStatusBarPresenter
{
}
