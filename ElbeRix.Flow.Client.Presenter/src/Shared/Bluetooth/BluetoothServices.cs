namespace ElbeRix.Flow.Client.Presenter.Shared.Bluetooth;

public interface IBluetoothPermissionHandler
{
}

public interface IBluetoothScanningService;

public interface IBluetoothConnectionService;

/// <summary>
/// Id of a Bluetooth LE service.
/// </summary>
public readonly record struct ServiceId(Guid Value);

/// <summary>
/// Id of a characteristic of a Bluetooth LE service.
/// </summary>
public readonly record struct CharacteristicId(Guid Value);
