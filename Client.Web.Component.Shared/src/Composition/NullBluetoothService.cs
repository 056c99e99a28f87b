using ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;

namespace Client.Web.Component.Shared.Composition;

/// <summary>
/// The web client has no Bluetooth: this one object stands for both the connection and the
/// scanning service, and offers no device.
/// </summary>
public class NullBluetoothService : IBluetoothConnectionService, IBluetoothScanningService
{
}
