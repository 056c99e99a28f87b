/*
 * Supplies the settings screen's texts. Each property passes a fixed key beginning with
 * "Settings." and an English text to Translations.Translate on every read, so nothing is cached
 * and every read asks Translations again.
 */
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// Each key is the property's own name after the "Settings." prefix. Translate is given the key,
/// not the property, so renaming a property alone leaves its lookup unchanged.
/// </summary>
public sealed class SettingsStrings(Translations translations) : ISettingsStrings
{
    public string ApplicationSettingsText => translations.Translate("Settings.ApplicationSettingsText", "Application settings");
    /// <summary>
    /// AreYouSure, Yes and No are general confirmation texts, kept under the same "Settings."
    /// prefix as the rest.
    /// </summary>
    public string AreYouSure => translations.Translate("Settings.AreYouSure", "Are you sure?");
    public string BarcodePreSuffixText => translations.Translate("Settings.BarcodePreSuffixText", "Barcode prefix and suffix");
    public string BrowserDefaultText => translations.Translate("Settings.BrowserDefaultText", "Browser default");
    public string Clear => translations.Translate("Settings.Clear", "Clear");
    public string ClearDescriptionExpand => translations.Translate("Settings.ClearDescriptionExpand", "Reset the expanded state of all user steps");
    public string ClearDescriptionGrid => translations.Translate("Settings.ClearDescriptionGrid", "Reset the rows per page of all tables");
    public string ClearLocalStorage => translations.Translate("Settings.ClearLocalStorage", "Clear local storage");
    /// <summary>
    /// CommaCharacter, PipeCharacter and SemicolonCharacter each give the character itself in
    /// brackets after its name in the English text.
    /// </summary>
    public string CommaCharacter => translations.Translate("Settings.CommaCharacter", "Comma (,)");
    /// <summary>
    /// DarkModeText, LightModeText and BrowserDefaultText are display texts for theme choices.
    /// ThemeManager matches the stored theme name against the member names of Theme, ignoring case,
    /// so these texts are not what it parses.
    /// </summary>
    public string DarkModeText => translations.Translate("Settings.DarkModeText", "Dark");
    public string DeviceSettingsText => translations.Translate("Settings.DeviceSettingsText", "Device settings");
    public string DiagnosticSettings => translations.Translate("Settings.DiagnosticSettings", "Diagnostic settings");
    public string EnableDiagnosticPanel => translations.Translate("Settings.EnableDiagnosticPanel", "Enable diagnostic panel");
    /// <summary>
    /// EnterListenerModeText, NoneListenerModeText and PreSuffixListenerModeText name three scanner
    /// input modes, as their English texts read.
    /// </summary>
    public string EnterListenerModeText => translations.Translate("Settings.EnterListenerModeText", "Enter key");
    public string FlowScriptVersion => translations.Translate("Settings.FlowScriptVersion", "FlowScript version");
    public string GridRowsPerPageDesc => translations.Translate("Settings.GridRowsPerPageDesc", "The number of rows a table shows per page");
    public string GridRowsPerPageText => translations.Translate("Settings.GridRowsPerPageText", "Rows per page");
    public string GridSettingsText => translations.Translate("Settings.GridSettingsText", "Table settings");
    public string KeyboardShortcuts => translations.Translate("Settings.KeyboardShortcuts", "Keyboard shortcuts");
    public string LanguageText => translations.Translate("Settings.LanguageText", "Language");
    public string LightModeText => translations.Translate("Settings.LightModeText", "Light");
    public string LocalStorageSettings => translations.Translate("Settings.LocalStorageSettings", "Local storage");
    public string No => translations.Translate("Settings.No", "No");
    public string NoneListenerModeText => translations.Translate("Settings.NoneListenerModeText", "None");
    public string PipeCharacter => translations.Translate("Settings.PipeCharacter", "Pipe (|)");
    public string PreSuffixListenerModeText => translations.Translate("Settings.PreSuffixListenerModeText", "Prefix and suffix");
    public string ScannerListenerText => translations.Translate("Settings.ScannerListenerText", "Scanner input mode");
    public string ScannerSettingsText => translations.Translate("Settings.ScannerSettingsText", "Scanner settings");
    public string SemicolonCharacter => translations.Translate("Settings.SemicolonCharacter", "Semicolon (;)");
    public string Settings => translations.Translate("Settings.Settings", "Settings");
    public string SoundOnCheckpointText => translations.Translate("Settings.SoundOnCheckpointText", "Sound on checkpoint");
    public string SoundOnErrorText => translations.Translate("Settings.SoundOnErrorText", "Sound on error");
    public string ThemeText => translations.Translate("Settings.ThemeText", "Theme");
    /// <summary>
    /// This description pairs with UserStepExpandedPerDefaultText in the same way that
    /// GridRowsPerPageDesc pairs with GridRowsPerPageText.
    /// </summary>
    public string UserStepExpandedPerDefaultDescText => translations.Translate("Settings.UserStepExpandedPerDefaultDescText", "User steps open expanded");
    public string UserStepExpandedPerDefaultText => translations.Translate("Settings.UserStepExpandedPerDefaultText", "Expand user steps by default");
    public string Version => translations.Translate("Settings.Version", "Version");
    public string Yes => translations.Translate("Settings.Yes", "Yes");
}
