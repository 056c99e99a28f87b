namespace ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;

public interface IBluetoothPermissionHandler
{
    Task<bool> RequestBluetoothPermission();
}

public interface IBluetoothScanningService;

public interface IBluetoothConnectionService;
