/*
 * String constants that name individual settings such as animations, fullscreen mode, language,
 * sounds, scanner wedge mode and theme. Each entry is identified by the value string, not by the
 * constant's name. Names and values do not always match, and some names omit the Key suffix.
 */
namespace Client.Web.Component.Shared.Helpers;

public static class Keys
{
    public const string ShowWorkflowAnimationsKey = "ShowWorkflowAnimations";
    public const string AutoFocusInputFieldKey = "AutoFocusInputField";
    public const string StaticTextFocusableKey = "TestTextFocusable";
    /// <summary>
    /// The values mix casing styles ("fullscreenMode" against "ShowWorkflowAnimations"). Any string
    /// match on these keys would be exact, so the casing must stay as written.
    /// </summary>
    public const string FullscreenModePrefKey = "fullscreenMode";
    public const string AutoLoadWorkflowsPrefKey = "AutoLoadWorkflowsKey";
    public const string LanguagePrefKey = "LanguageKey";
    public const string KeyboardCompatibility = "KeyboardCompatibility";
    public const string KeepAlive = "KeepAlive";
    public const string ErrorVibrate = "ErrorVibrate";
    public const string ErrorSound = "ErrorSound";
    public const string SoundOnCheckpointKey = "soundOnCheckpoint";
    public const string DiagnosticEnabled = "diagnosticEnabled";
    public const string GpsPosition = "GPSPosition";
    public const string NumberOfGridRowsKey = "NumberOfGridRows";
    public const string ScrollBarSizeKey = "ScrollBarSizeKey";
    public const string ScannerWedgeModeKey = "ScannerWedgeMode";
    public const string UserStepExpandedPerDefaultKey = "UserStepExpandedPerDefault";
    public const string PerformanceMeasurementMode = "PerformanceMeasurementModeKey";
    public const string SuffixKey = "SuffixKey";
    public const string ThemeKey = "ThemeKey";
}
