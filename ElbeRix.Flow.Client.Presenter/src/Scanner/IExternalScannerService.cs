namespace ElbeRix.Flow.Client.Presenter.Scanner;

/// <summary>
/// Finds and connects the scanners attached to the device.
/// </summary>
public interface IExternalScannerService;
