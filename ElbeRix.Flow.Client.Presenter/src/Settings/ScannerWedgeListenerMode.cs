namespace ElbeRix.Flow.Client.Presenter.Settings;

/// <summary>
/// How keyboard-wedge scanner input is told apart from typing: not at all, ended by Enter, or
/// framed by a prefix and suffix.
/// </summary>
public enum ScannerWedgeListenerMode
{
    None,
    PreSuffix,
    Enter
}
