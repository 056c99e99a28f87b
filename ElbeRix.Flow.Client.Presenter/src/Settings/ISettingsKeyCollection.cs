namespace ElbeRix.Flow.Client.Presenter.Settings;

/// <summary>
/// The keys the settings are kept under in the settings store.
/// </summary>
public interface ISettingsKeyCollection;
