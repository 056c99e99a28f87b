using ElbeRix.Flow.Client.Presenter.Settings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The keys a host keeps the settings under, in the order of the settings they name.
/// </summary>
public record SettingsKeyCollection(
    string LanguageCode,
    string ReloadApplicationsAutomatically,
    string KeyboardCompatibility,
    string KeepAlive,
    string ErrorVibrate,
    string ErrorSound,
    string DiagnosticEnabled,
    string CheckpointSound,
    string CameraGpsPosition,
    string ShowWorkflowAnimations,
    string AutoFocusInputField,
    string StaticTextFocusable,
    string FullscreenMode,
    string NumberOfGridRows,
    string Suffix,
    string WedgeListenerMode,
    string UserStepExpandedPerDefault,
    string Theme) : ISettingsKeyCollection;
