using System.Text;
using ElbeRix.Flow.Client.Presenter.Execution.Scanning;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

/// <summary>
/// Gathers the characters a keyboard-wedge scanner types, as the settings' wedge mode says at each
/// key: none gathers nothing; pre/suffix takes what stands between two of the suffix (the same text
/// opens and closes a scan); Enter (and forced on) takes what was typed before the Enter.
/// </summary>
public class SettingsAwareWedgeScannerListener(ISettings settings, Func<string> suffix) : IWedgeScannerListener
{
    private readonly StringBuilder _typed = new();
    private bool _scanOpen;

    public IMaybe<ScannedValue> ReceiveKeyEvent(char character)
    {
        switch ((ScannerWedgeListenerMode)settings.WedgeListenerMode)
        {
            case ScannerWedgeListenerMode.PreSuffix:
                return ReceiveBetweenSuffixes(character, suffix());
            case ScannerWedgeListenerMode.Enter:
            case ScannerWedgeListenerMode.ForceOn:
                return ReceiveUntilEnter(character);
            default:
                _typed.Clear();
                _scanOpen = false;
                return Actually.No<ScannedValue>();
        }
    }

    private IMaybe<ScannedValue> ReceiveUntilEnter(char character)
    {
        if (character != '\n')
        {
            _typed.Append(character);
            return Actually.No<ScannedValue>();
        }

        return Take(_typed.Length);
    }

    private IMaybe<ScannedValue> ReceiveBetweenSuffixes(char character, string marker)
    {
        _typed.Append(character);
        if (marker.Length == 0 || !_typed.ToString().EndsWith(marker, StringComparison.Ordinal))
        {
            return Actually.No<ScannedValue>();
        }

        if (!_scanOpen)
        {
            // What was typed before the opening marker belongs to no scan.
            _typed.Clear();
            _scanOpen = true;
            return Actually.No<ScannedValue>();
        }

        _scanOpen = false;
        return Take(_typed.Length - marker.Length);
    }

    private IMaybe<ScannedValue> Take(int length)
    {
        var value = _typed.ToString(0, length);
        _typed.Clear();
        return value.Length == 0 ? Actually.No<ScannedValue>() : Actually.Yes(new ScannedValue(value));
    }
}
