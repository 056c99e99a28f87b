/*
 * Reads each setting from the settings store every time its property is read, under the key the
 * key collection gives for it. When the store yields nothing, the matching property of the
 * defaults is returned. Nothing is cached, so a value written to the store shows on the next read.
 */
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The settings as the user stored them, read from the store at each call under the keys of the
/// collection; a setting the user never changed has its default. No setting is kept in the download
/// folder it is made with.
/// </summary>
public class SettingsFromStoreWithDefaults : ISettings
{
    private readonly ISettingsStore settingsStore;
    private readonly ISettingsKeyCollection keys;
    /// <summary>
    /// Read on every access, because each fallback is evaluated before Otherwise is called, but its
    /// value is returned only when the store has none under the key.
    /// </summary>
    private readonly ISettings defaults;

    public SettingsFromStoreWithDefaults(string downloadPath, ISettingsStore settingsStore, ISettingsKeyCollection keys, ISettings defaults)
    {
        this.settingsStore = settingsStore;
        this.keys = keys;
        this.defaults = defaults;
    }

    public bool UserStepExpandedPerDefault => Bool(keys.UserStepExpandedPerDefault, defaults.UserStepExpandedPerDefault);
    public bool CheckpointSound => Bool(keys.CheckpointSound, defaults.CheckpointSound);
    public bool DiagnosticEnabled => Bool(keys.DiagnosticEnabled, defaults.DiagnosticEnabled);
    public bool ErrorSound => Bool(keys.ErrorSound, defaults.ErrorSound);
    /// <summary>
    /// Whole-number settings call the store's GetInt directly instead of a helper. If 25 is stored
    /// under the key, 25 is returned; the default count comes back only when nothing is stored.
    /// </summary>
    public int NumberOfGridRows => settingsStore.GetInt(keys.NumberOfGridRows).Otherwise(defaults.NumberOfGridRows);
    public int WedgeListenerMode => settingsStore.GetInt(keys.WedgeListenerMode).Otherwise(defaults.WedgeListenerMode);
    public string Theme => Text(keys.Theme, defaults.Theme);
    public string Suffix => Text(keys.Suffix, defaults.Suffix);
    public string LanguageCode => Text(keys.LanguageCode, defaults.LanguageCode);
    public bool ReloadApplicationsAutomatically => Bool(keys.ReloadApplicationsAutomatically, defaults.ReloadApplicationsAutomatically);
    public bool KeyboardCompatibility => Bool(keys.KeyboardCompatibility, defaults.KeyboardCompatibility);
    public bool KeepAlive => Bool(keys.KeepAlive, defaults.KeepAlive);
    public bool ErrorVibrate => Bool(keys.ErrorVibrate, defaults.ErrorVibrate);
    public bool CameraGpsPosition => Bool(keys.CameraGpsPosition, defaults.CameraGpsPosition);
    public bool ShowWorkflowAnimations => Bool(keys.ShowWorkflowAnimations, defaults.ShowWorkflowAnimations);
    public bool AutoFocusInputField => Bool(keys.AutoFocusInputField, defaults.AutoFocusInputField);
    public bool StaticTextFocusable => Bool(keys.StaticTextFocusable, defaults.StaticTextFocusable);
    public bool FullscreenMode => Bool(keys.FullscreenMode, defaults.FullscreenMode);

    /// <summary>
    /// Shared by the yes/no settings: the stored bool under key if the store has one, else
    /// otherwise.
    /// </summary>
    private bool Bool(string key, bool otherwise) => settingsStore.GetBool(key).Otherwise(otherwise);

    private string Text(string key, string otherwise) => settingsStore.GetString(key).Otherwise(otherwise);
}
