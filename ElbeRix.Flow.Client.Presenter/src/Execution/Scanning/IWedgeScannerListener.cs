using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Scanning;

/// <summary>
/// Gathers the key presses a keyboard-wedge scanner types into a scanned value.
/// </summary>
public interface IWedgeScannerListener
{
    IMaybe<ScannedValue> ReceiveKeyEvent(char character);
}
