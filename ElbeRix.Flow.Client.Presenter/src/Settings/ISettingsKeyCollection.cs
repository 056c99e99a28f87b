/*
 * Each setting has a string key of the kind ISettingsStore takes. For each of these keys,
 * ISettings has a property of the same name.
 */
namespace ElbeRix.Flow.Client.Presenter.Settings;

/// <summary>
/// The keys the settings are kept under in the settings store.
/// </summary>
public interface ISettingsKeyCollection
{
    string LanguageCode { get; }
    string ReloadApplicationsAutomatically { get; }
    string KeyboardCompatibility { get; }
    string KeepAlive { get; }
    string ErrorVibrate { get; }
    string ErrorSound { get; }
    string DiagnosticEnabled { get; }
    string CheckpointSound { get; }
    string CameraGpsPosition { get; }
    string ShowWorkflowAnimations { get; }
    string AutoFocusInputField { get; }
    string StaticTextFocusable { get; }
    string FullscreenMode { get; }
    string NumberOfGridRows { get; }
    string Suffix { get; }
    /// <summary>
    /// NumberOfGridRows and WedgeListenerMode match the int properties of ISettings; the others
    /// match string or bool ones.
    /// </summary>
    string WedgeListenerMode { get; }
    string UserStepExpandedPerDefault { get; }
    string Theme { get; }
}
