using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The theme the settings name; a name that is no theme is the default one.
/// </summary>
public class ThemeManager(ISettings settings) : IThemeManager
{
    public Theme GetCurrentTheme() => GetTheme(settings.Theme);

    public Theme GetTheme(string name) => Enum.TryParse<Theme>(name, true, out var theme) ? theme : Theme.Default;
}
