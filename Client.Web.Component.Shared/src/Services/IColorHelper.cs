/*
 * Converts color strings into RGB, contrast or theme-specific hex forms, and checks whether a
 * string is a web color keyword.
 */
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.Web.Component.Shared.Services;

public interface IColorHelper
{
    public string GetContrastRgbColor(string color);
    public string GetRgbColor(string color);
    public string GetHexCodeForTheme(string color, bool isDark);
    public bool IsWebColorKeyWord(string color);
    public ColorCode GetContrastColorCode(string color);
}
