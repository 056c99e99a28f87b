/*
 * Backs a settings screen. Each Change method forwards one value to its presenter command. The
 * displayed values are read from an ISettings snapshot, which Initialize and UpdateSettings
 * replace. Until the first snapshot arrives, each setting property falls back to a fixed default.
 * Grid rows and expanded user-step states are cleared directly through injected providers, without
 * the presenter. Changes are announced with a notification named SettingsViewModel rather than one
 * per property.
 */
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Settings;
using Client.ViewModels.Misc;

namespace Client.ViewModels;

public class SettingsViewModel : ViewPresenterModel<ISettingsView, ISettingsViewPresenter>, ISettingsView
{
    private readonly IGridRowProvider _gridRowProvider;
    private readonly IUserStepExpandedProvider _userStepExpandedProvider;
    /// <summary>
    /// Null until Initialize. The read-only properties below compute from it on each read.
    /// </summary>
    private ISettings? _settings;

    public SettingsViewModel(ISettingsViewPresenter presenter, IGridRowProvider gridRowProvider,
        IUserStepExpandedProvider userStepExpandedProvider) : base(presenter, Fun.Nop)
    {
        _gridRowProvider = gridRowProvider;
        _userStepExpandedProvider = userStepExpandedProvider;
    }

    public void ChangeLanguage(string value)
    {
        Presenter.OnChangeLanguageCode.Start(value);
    }

    public void ChangeBarcodeSuffix(string value)
    {
        Presenter.OnChangeBarcodeSuffix.Start(value);
    }

    public void ChangeTheme(string value)
    {
        Presenter.OnChangeTheme.Start(value);
    }

    public void ChangeNumberOfGridRows(int value)
    {
        Presenter.OnChangeNumberOfGridRows.Start(value);
    }

    public void ChangeScannerWedgeMode(int value)
    {
        Presenter.OnChangeScannerWedgeMode.Start(value);
    }

    public void ChangeAutoReload(bool value)
    {
        Presenter.OnChangeAutoReload.Start(value);
    }

    public void ChangeKeyboardCompatibility(bool value)
    {
        Presenter.OnChangeKeyboardCompatibility.Start(value);
    }

    public void ChangeCheckpointSound(bool value)
    {
        Presenter.OnChangeCheckpointSound.Start(value);
    }

    public void EnableDiagnostic(bool value)
    {
        Presenter.OnDiagnosticEnabledCommand.Start(value);
    }

    public void ChangeErrorSound(bool value)
    {
        Presenter.OnChangeErrorSound.Start(value);
    }

    public void ChangeErrorVibration(bool value)
    {
        Presenter.OnChangeErrorVibration.Start(value);
    }

    public void ChangeWorkflowAnimations(bool value)
    {
        Presenter.OnChangeWorkflowAnimations.Start(value);
    }

    public void ChangeUserStepExpanded(bool value)
    {
        Presenter.OnChangeUserStepExpanded.Start(value);
    }

    public void ClearFlowScriptLocalStorage()
    {
        Presenter.OnClearFlowScriptLocalStorage.Start();
    }

    /// <summary>
    /// Goes straight to the provider, so the presenter is not told of this.
    /// </summary>
    public void ClearGridRows()
    {
        _gridRowProvider.ClearRowsPerPage();
    }

    public void ClearUserExpandedStates()
    {
        _userStepExpandedProvider.ClearExpandedStates();
    }


    /// <summary>
    /// Null until Initialize, as are AllLanguages and IsModePreSuffix's source values.
    /// </summary>
    public IReadOnlyCollection<string> LockedSettingsKeys { get; private set; }
    public bool IsModePreSuffix { get; private set; }
    public IReadOnlyCollection<LanguageModel> AllLanguages { get; private set; }
    /// <summary>
    /// Without settings: false for the switches, 0 for the numbers, and "Default", ";" and "en" for
    /// the strings.
    /// </summary>
    public bool UserStepExpandedPerDefault => _settings?.UserStepExpandedPerDefault ?? false;
    public bool CheckpointSound => _settings?.CheckpointSound ?? false;
    public bool DiagnosticEnabled => _settings?.DiagnosticEnabled ?? false;
    public bool ErrorSound => _settings?.ErrorSound ?? false;
    public int NumberOfGridRows => _settings?.NumberOfGridRows ?? default;
    public int WedgeListenerMode => _settings?.WedgeListenerMode ?? default;
    public string Theme => _settings?.Theme ?? "Default";
    public string Suffix => _settings?.Suffix ?? ";";
    public string LanguageCode => _settings?.LanguageCode ?? "en";

    public void LanguageChanged()
    {
        // The same class-named notification as Initialize, so a view listening for it re-reads
        // every value.
        RaisePropertyChanged(nameof(SettingsViewModel));
    }

    public void SetBusyness(bool isBusy)
    {
        SetLoadMaskBusyness(isBusy);
    }

    public void Initialize(IReadOnlyCollection<string> lockedSettings, ISettings settings, bool isModePreSuffix,
        IReadOnlyCollection<LanguageModel> languages)
    {
        LockedSettingsKeys = lockedSettings;
        _settings = settings;
        IsModePreSuffix = isModePreSuffix;
        AllLanguages = languages;
        RaisePropertyChanged(nameof(SettingsViewModel));
    }
    
    public void UpdateSettings(ISettings settings, bool isModePreSuffix)
    {
        _settings = settings;
        IsModePreSuffix = isModePreSuffix;
        // The snapshot is swapped whole, and one notification covers all derived properties.
        RaisePropertyChanged(nameof(SettingsViewModel));
    }

    public string? GetLanguageName(string? languageCode = default)
    {
        // With no argument the current language code is used.
        languageCode ??= LanguageCode;
        
        // Returns the name of the first language whose code matches, else the code itself; for
        // example, "xx" with no match returns "xx". It needs Initialize first, because
        // FirstOrDefault on a null AllLanguages throws ArgumentNullException.
        return AllLanguages
            .FirstOrDefault(x => x.Code == languageCode)
            ?.Name ?? languageCode;
    }
}
