/*
 * Reports the client theme by asking the theme script helper whether a dark theme is active,
 * mapping true to Dark and false to Default.
 */
using System.Threading.Tasks;
using Client.Core;
using Client.Web.Component.Shared.Components;
using ElbeRix.Flow.Engine;

namespace Client.Web.Component.Shared.Services;

public class WebThemeInfoProvider : IThemeInfoProvider
{
    private readonly ThemeScriptHelper _themeScriptHelper;

    public WebThemeInfoProvider(ThemeScriptHelper themeScriptHelper)
    {
        _themeScriptHelper = themeScriptHelper;
    }

    public async ValueTask<ClientTheme> GetTheme()
    {
        var hasDarkTheme = await _themeScriptHelper.HasDarkTheme();
        return hasDarkTheme ? ClientTheme.Dark : ClientTheme.Default;
    }
}
