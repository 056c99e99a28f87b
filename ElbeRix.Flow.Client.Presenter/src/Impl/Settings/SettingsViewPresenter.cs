/*
 * Presents the settings view: each change writes one value to the settings store under its key
 * from the key collection and then shows the settings again, with a flag telling whether the
 * scanner wedge mode is PreSuffix. Changing the language goes through the language service instead
 * of the store and also tells the view to switch its texts. Clearing the scripts' local storage
 * first asks a yes/no question, and only the yes answer runs the clear, under the busyness mask.
 * Enrol passes the view an empty list of locked settings, the current settings, the wedge flag and
 * the shipped languages.
 */
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.Settings;

/// <summary>
/// Keeps each change of a setting in the settings store under its key and shows the settings as they
/// then stand; a language change also switches the texts. The scripts' local storage is cleared once
/// the user confirms.
/// </summary>
public class SettingsViewPresenter : ISettingsViewPresenter
{
    private readonly SettingsViewBridge _bridge;
    private readonly ISettings _settings;
    /// <summary>
    /// Only the clear action uses the mask; changes of settings run without busyness.
    /// </summary>
    private readonly EnrolledView<ISettingsView> _view;

    public SettingsViewPresenter(
        SettingsViewBridge bridge,
        ISettings settings,
        ISettingsStore settingsStore,
        ISettingsKeyCollection keys,
        IDialogViewer dialogViewer,
        ITranslatedStringsResolver translatedStringsResolver,
        ILanguageService languageService,
        IUIThreadRunner uiThreadRunner,
        PresenterActionFactory presenterActionFactory)
    {
        _bridge = bridge;
        _settings = settings;
        _view = new EnrolledView<ISettingsView>(uiThreadRunner);
        var mask = _view.LoadMask((view, busy) => view.SetBusyness(busy));

        // Builds each change action: it writes the value through put, then has the view redraw
        // from _settings, with the PreSuffix flag read at that moment.
        PresenterAction<T> Change<T>(Action<T> put) => presenterActionFactory.Create<T>(value =>
        {
            put(value);
            return _view.Show(view => view.UpdateSettings(_settings, IsModePreSuffix()));
        });
        // Binds a bool setting to its store key, so each toggle is one PutBool and a redraw.
        PresenterAction<bool> ChangeBool(string key) => Change<bool>(value => settingsStore.PutBool(key, value));

        // The language service takes the code; the store is not written here.
        OnChangeLanguageCode = presenterActionFactory.Create<string>(languageCode =>
        {
            languageService.ChangeLanguage(languageCode);
            // Both view calls run in one pass, so the settings are redrawn before the view is told
            // of the language change.
            return _view.Show(view =>
            {
                view.UpdateSettings(_settings, IsModePreSuffix());
                view.LanguageChanged();
            });
        });
        OnChangeBarcodeSuffix = Change<string>(suffix => settingsStore.PutString(keys.Suffix, suffix));
        OnChangeTheme = Change<string>(theme => settingsStore.PutString(keys.Theme, theme));
        OnChangeNumberOfGridRows = Change<int>(rows => settingsStore.PutInt(keys.NumberOfGridRows, rows));
        // The mode is stored as an int; IsModePreSuffix compares it with the PreSuffix member, so
        // this change can flip the flag sent with the redraw.
        OnChangeScannerWedgeMode = Change<int>(mode => settingsStore.PutInt(keys.WedgeListenerMode, mode));
        OnChangeAutoReload = ChangeBool(keys.ReloadApplicationsAutomatically);
        OnChangeKeyboardCompatibility = ChangeBool(keys.KeyboardCompatibility);
        OnChangeCheckpointSound = ChangeBool(keys.CheckpointSound);
        OnDiagnosticEnabledCommand = ChangeBool(keys.DiagnosticEnabled);
        OnChangeErrorSound = ChangeBool(keys.ErrorSound);
        OnChangeErrorVibration = ChangeBool(keys.ErrorVibrate);
        OnChangeWorkflowAnimations = ChangeBool(keys.ShowWorkflowAnimations);
        OnChangeUserStepExpanded = ChangeBool(keys.UserStepExpandedPerDefault);

        // The clear runs inside the mask, so the view shows busyness until the storage provider
        // finishes.
        var clear = presenterActionFactory.Create(() => _bridge.ClearFlowScriptLocalStorage().AsTask()).InLoadMask(mask);
        // The action only opens the question and completes at once, without waiting for an answer
        // or for the clear.
        OnClearFlowScriptLocalStorage = presenterActionFactory.Create(() =>
        {
            var strings = translatedStringsResolver.Resolve<ISettingsStrings>();
            // Yes runs the clear action; No does nothing.
            dialogViewer.ShowQuestionDialog(strings.ClearLocalStorage, strings.AreYouSure, true, strings.Yes, strings.No, clear.Run, () => { });
            return Task.CompletedTask;
        });
    }

    public PresenterAction<string> OnChangeLanguageCode { get; }
    public PresenterAction<string> OnChangeBarcodeSuffix { get; }
    public PresenterAction<string> OnChangeTheme { get; }
    public PresenterAction<int> OnChangeNumberOfGridRows { get; }
    public PresenterAction<int> OnChangeScannerWedgeMode { get; }
    public PresenterAction<bool> OnChangeAutoReload { get; }
    public PresenterAction<bool> OnChangeKeyboardCompatibility { get; }
    public PresenterAction<bool> OnChangeCheckpointSound { get; }
    public PresenterAction<bool> OnDiagnosticEnabledCommand { get; }
    public PresenterAction<bool> OnChangeErrorSound { get; }
    public PresenterAction<bool> OnChangeErrorVibration { get; }
    public PresenterAction<bool> OnChangeWorkflowAnimations { get; }
    public PresenterAction<bool> OnChangeUserStepExpanded { get; }
    public PresenterAction OnClearFlowScriptLocalStorage { get; }

    /// <summary>
    /// No setting is locked on this client: every one may be changed.
    /// </summary>
    public Unenroller Enrol(ISettingsView view) =>
        _view.Enrol(view, v => v.Initialize([], _settings, IsModePreSuffix(), _bridge.GetLanguages()));

    /// <summary>
    /// Casts the enum member to int because the settings keep the wedge mode as an int.
    /// </summary>
    private bool IsModePreSuffix() => _settings.WedgeListenerMode == (int)ScannerWedgeListenerMode.PreSuffix;
}
