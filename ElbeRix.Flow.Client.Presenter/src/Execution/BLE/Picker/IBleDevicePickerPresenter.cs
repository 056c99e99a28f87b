namespace ElbeRix.Flow.Client.Presenter.Execution.BLE.Picker;

/// <summary>
/// The presenter of the picker of a Bluetooth LE device.
/// </summary>
public interface IBleDevicePickerPresenter;
