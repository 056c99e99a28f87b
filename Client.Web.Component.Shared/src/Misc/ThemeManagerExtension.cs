/*
 * Resolves a named color to its hex code for the current theme, with Auto following the caller's
 * dark-data-theme flag.
 */
using Client.Web.Component.Shared.Services;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Misc;

public static class ThemeManagerExtension
{
    public static string GetHexColorForTheme(this IThemeManager themeManager, string color, bool hasDarkDataTheme)
    {
        var theme = themeManager.GetCurrentTheme();
    
        // && binds tighter than ||, so the result is dark when the theme is Dark, or when it is
        // Auto and the flag is set.
        var isDark = theme == Theme.Dark || theme == Theme.Auto && hasDarkDataTheme;
        return ColorHelper.Instance.GetHexCodeForTheme(color, isDark);
    }
}
