using ElbeRix.Flow.Client.Presenter.Scanner;

namespace Client.Web.Component.Shared.Composition;

/// <summary>
/// The web client has no external (Bluetooth) scanner: this manager reports none.
/// </summary>
public class NullBluetoothScannerManager : IExternalScannerService
{
}
