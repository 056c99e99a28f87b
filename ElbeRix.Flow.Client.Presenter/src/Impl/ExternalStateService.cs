using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Settings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The external-app state the host makes over its settings store. No external app is launched in this client
/// (the host's external handling refuses it), so nothing is handed back and it holds nothing.
/// </summary>
public sealed class ExternalStateService(ISettingsStore settingsStore) : IExternalStateService;
