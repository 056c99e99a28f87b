using ElbeRix.Flow.Client.Presenter.Settings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The settings of a user who changed none: the device's language (its neutral part, e.g. "de" of
/// "de-CH"), the default theme, ";" as the scanner suffix, no scanner listening, ten grid rows, sounds
/// and vibration on errors, apps reloaded automatically, user steps expanded.
/// </summary>
public class DefaultSettings(string languageCode) : ISettings
{
    public bool UserStepExpandedPerDefault => true;
    public bool CheckpointSound => false;
    public bool DiagnosticEnabled => false;
    public bool ErrorSound => true;
    public int NumberOfGridRows => 10;
    public int WedgeListenerMode => (int)ScannerWedgeListenerMode.None;
    public string Theme => nameof(Presenter.Shared.Theme.Default);
    public string Suffix => ";";
    public string LanguageCode { get; } = languageCode.Split('-')[0];
    public bool ReloadApplicationsAutomatically => true;
    public bool KeyboardCompatibility => false;
    public bool KeepAlive => false;
    public bool ErrorVibrate => true;
    public bool CameraGpsPosition => false;
    public bool ShowWorkflowAnimations => true;
    public bool AutoFocusInputField => true;
    public bool StaticTextFocusable => false;
    public bool FullscreenMode => false;
}
