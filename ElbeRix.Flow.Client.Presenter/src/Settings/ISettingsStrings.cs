/*
 * Texts of the settings view. They include section titles for application, device, scanner, grid,
 * diagnostics and local storage settings, the labels and descriptions of individual options,
 * confirmation texts such as AreYouSure, Yes and No, and version labels.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Settings;

public interface ISettingsStrings : IStrings
{
    string ApplicationSettingsText { get; }
    string AreYouSure { get; }
    string BarcodePreSuffixText { get; }
    string BrowserDefaultText { get; }
    string Clear { get; }
    string ClearDescriptionExpand { get; }
    string ClearDescriptionGrid { get; }
    string ClearLocalStorage { get; }
    string CommaCharacter { get; }
    string DarkModeText { get; }
    string DeviceSettingsText { get; }
    string DiagnosticSettings { get; }
    string EnableDiagnosticPanel { get; }
    /// <summary>
    /// EnterListenerModeText, NoneListenerModeText and PreSuffixListenerModeText line up with the
    /// Enter, None and PreSuffix members of ScannerWedgeListenerMode; ForceOn has no text here.
    /// </summary>
    string EnterListenerModeText { get; }
    string FlowScriptVersion { get; }
    string GridRowsPerPageDesc { get; }
    string GridRowsPerPageText { get; }
    string GridSettingsText { get; }
    string KeyboardShortcuts { get; }
    string LanguageText { get; }
    string LightModeText { get; }
    string LocalStorageSettings { get; }
    string No { get; }
    string NoneListenerModeText { get; }
    string PipeCharacter { get; }
    string PreSuffixListenerModeText { get; }
    string ScannerListenerText { get; }
    string ScannerSettingsText { get; }
    string SemicolonCharacter { get; }
    string Settings { get; }
    string SoundOnCheckpointText { get; }
    string SoundOnErrorText { get; }
    string ThemeText { get; }
    string UserStepExpandedPerDefaultDescText { get; }
    string UserStepExpandedPerDefaultText { get; }
    string Version { get; }
    string Yes { get; }
}
