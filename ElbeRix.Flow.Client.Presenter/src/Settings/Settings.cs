/*
 * Presenter and view contracts of the settings screen. Each change the user makes reaches the
 * presenter as an action typed by its value: string, int or bool. Clearing script local storage
 * has no value. The view is initialised with the locked settings, the current ISettings, whether
 * the pre/suffix mode is active and the available languages. It later receives updated settings
 * together with that flag again, and it is told of a language change and of busyness.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Languages;

namespace ElbeRix.Flow.Client.Presenter.Settings;

public interface ISettingsViewPresenter : IViewPresenter<ISettingsView>
{
    PresenterAction<string> OnChangeLanguageCode { get; }
    PresenterAction<string> OnChangeBarcodeSuffix { get; }
    PresenterAction<string> OnChangeTheme { get; }
    PresenterAction<int> OnChangeNumberOfGridRows { get; }
    /// <summary>
    /// The wedge mode arrives as an int, as ISettings.WedgeListenerMode holds it, not as a
    /// ScannerWedgeListenerMode.
    /// </summary>
    PresenterAction<int> OnChangeScannerWedgeMode { get; }
    PresenterAction<bool> OnChangeAutoReload { get; }
    PresenterAction<bool> OnChangeKeyboardCompatibility { get; }
    PresenterAction<bool> OnChangeCheckpointSound { get; }
    PresenterAction<bool> OnDiagnosticEnabledCommand { get; }
    PresenterAction<bool> OnChangeErrorSound { get; }
    PresenterAction<bool> OnChangeErrorVibration { get; }
    PresenterAction<bool> OnChangeWorkflowAnimations { get; }
    PresenterAction<bool> OnChangeUserStepExpanded { get; }
    /// <summary>
    /// This is the only action here that carries no value.
    /// </summary>
    PresenterAction OnClearFlowScriptLocalStorage { get; }
}

public interface ISettingsView
{
    void LanguageChanged();
    void SetBusyness(bool isBusy);
    void Initialize(IReadOnlyCollection<string> lockedSettings, ISettings settings, bool isModePreSuffix, IReadOnlyCollection<LanguageModel> languages);
    void UpdateSettings(ISettings settings, bool isModePreSuffix);
}

/// <summary>
/// The user's settings as they stand.
/// </summary>
public interface ISettings
{
    bool UserStepExpandedPerDefault { get; }
    bool CheckpointSound { get; }
    bool DiagnosticEnabled { get; }
    bool ErrorSound { get; }
    int NumberOfGridRows { get; }
    /// <summary>
    /// This is kept as an int; OnChangeScannerWedgeMode carries the same type.
    /// </summary>
    int WedgeListenerMode { get; }
    string Theme { get; }
    string Suffix { get; }
    string LanguageCode { get; }
    bool ReloadApplicationsAutomatically { get; }
    bool KeyboardCompatibility { get; }
    bool KeepAlive { get; }
    bool ErrorVibrate { get; }
    bool CameraGpsPosition { get; }
    bool ShowWorkflowAnimations { get; }
    bool AutoFocusInputField { get; }
    bool StaticTextFocusable { get; }
    bool FullscreenMode { get; }
}
