namespace ElbeRix.Flow.Client.Presenter.Settings;

/// <summary>
/// Whether keyboard-wedge scanner input is captured only as set, or unconditionally.
/// </summary>
public enum ScannerWedgeListenerMode
{
    None,
    PreSuffix,
    Enter,
    ForceOn
}
