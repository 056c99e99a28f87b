namespace ElbeRix.Flow.Client.Presenter.Scanner;

/// <summary>
/// A barcode scanner outside the app (built into the device or attached) that hands scanned
/// values to the registered receivers.
/// </summary>
public interface IExternalScanner
{
    bool HasSettings { get; }
    void DisableScanner();
    void EditSettings(object context);
    void EnableScanner();
    void OnScanned(string value);
    void RegisterScannerReceiver(IExternalScannerReceiver receiver);
    ScannerSettingsUpdateResult SetSettings(ScannerSettings settings);
    void UnregisterScannerReceiver(IExternalScannerReceiver receiver);
}

public interface IExternalScannerReceiver;

/// <summary>
/// The codes the scanner reads.
/// </summary>
public record ScannerSettings(IReadOnlyCollection<string> Symbologies);

public enum ScannerSettingsUpdateResult
{
    Unchanged
}
