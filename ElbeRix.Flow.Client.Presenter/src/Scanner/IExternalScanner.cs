namespace ElbeRix.Flow.Client.Presenter.Scanner;

/// <summary>
/// A barcode scanner outside the app (built into the device or attached) that hands scanned
/// values to the registered receivers.
/// </summary>
public interface IExternalScanner
{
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
