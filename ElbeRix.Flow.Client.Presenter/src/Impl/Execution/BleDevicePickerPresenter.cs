using ElbeRix.Flow.Client.Presenter.Execution.BLE.Picker;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// The picker of a Bluetooth LE device offering a service, for the step that asks for one. No view
/// shows it and no step of the engine asks for a device, so it offers no member yet.
/// </summary>
public sealed class BleDevicePickerPresenter(
    IBluetoothScanningService bluetoothScanningService,
    IDialogViewer dialogViewer,
    Action devicePicked,
    ServiceId serviceId,
    IUIThreadRunner uiThreadRunner,
    ITranslatedStringsResolver translatedStringsResolver,
    PresenterActionFactory presenterActionFactory) : IBleDevicePickerPresenter;
