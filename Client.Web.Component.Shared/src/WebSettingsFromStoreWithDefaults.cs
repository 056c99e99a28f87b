/*
 * Wraps another ISettings and passes every setting through unchanged except AutoFocusInputField.
 * That one is fixed for the web client, so whatever value is stored has no effect here.
 */
using ElbeRix.Flow.Client.Presenter.Settings;

namespace Client.Web.Component.Shared;

public class WebSettingsFromStoreWithDefaults(ISettings inner) : ISettings
{
    public string? LanguageCode => inner.LanguageCode;
    public string? Suffix => inner.Suffix;
    public bool ReloadApplicationsAutomatically => inner.ReloadApplicationsAutomatically;
    public bool KeyboardCompatibility => inner.KeyboardCompatibility;
    public bool KeepAlive => inner.KeepAlive;
    public bool ErrorVibrate => inner.ErrorVibrate;
    public bool ErrorSound => inner.ErrorSound;
    public bool CheckpointSound => inner.CheckpointSound;
    public bool DiagnosticEnabled => inner.DiagnosticEnabled;
    public bool CameraGpsPosition => inner.CameraGpsPosition;
    public bool ShowWorkflowAnimations => inner.ShowWorkflowAnimations;
    /// <summary>
    /// Always true, so WebAutoFocusControlHandler treats auto-focus of input fields as enabled
    /// whenever this wrapper is the settings it receives.
    /// </summary>
    public bool AutoFocusInputField => true;
    public bool StaticTextFocusable => inner.StaticTextFocusable;
    public bool FullscreenMode => inner.FullscreenMode;
    public int NumberOfGridRows => inner.NumberOfGridRows;
    public int WedgeListenerMode => inner.WedgeListenerMode;
    public string? Theme => inner.Theme;
    public bool UserStepExpandedPerDefault => inner.UserStepExpandedPerDefault;
}
