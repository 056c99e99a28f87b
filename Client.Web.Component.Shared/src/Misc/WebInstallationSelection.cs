/*
 * Persists the chosen login installation in the settings store under a fixed key and reports
 * changes to one optional handler. Reading parses the stored enum name and falls back to the
 * converted default installation when nothing is stored.
 */
using Client.Core;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Misc;

public class WebInstallationSelection : IInstallationSelection
{
    private readonly ISettingsStore _settingsStore;
    private readonly Installation? _defaultInstallation;

    private const string SettingsKey = "com.elberix.selectedInstallation";
    
    private IMaybe<Action<LoginInstallation>> _onNewInstallation = new None<Action<LoginInstallation>>();

    public WebInstallationSelection(ISettingsStore settingsStore, Installation? defaultInstallation)
    {
        _settingsStore = settingsStore;
        _defaultInstallation = defaultInstallation;
    }

    public LoginInstallation GetInstallation()
    {
        // The stored value must be a member name as written by SetInstallation; any other string
        // makes Enum.Parse throw.
        return _settingsStore.GetString(SettingsKey)
            .Select(s => (LoginInstallation)Enum.Parse(typeof(LoginInstallation), s))
            .Otherwise(_defaultInstallation.Convert());
    }

    public void SetInstallation(LoginInstallation installation)
    {
        _settingsStore.PutString(SettingsKey, installation.ToString());
        // The handler runs after the value is stored; before a handler is set, a change is only
        // stored.
        _onNewInstallation.IfSome(x => x(installation));
    }

    public void SetOnNewInstallationHandler(Action<LoginInstallation> onInstallationChanged)
    {
        // This replaces any earlier handler, since only one is kept.
        _onNewInstallation = onInstallationChanged.ToSome();
    }
}
