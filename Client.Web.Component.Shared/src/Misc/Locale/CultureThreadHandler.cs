/*
 * Switches the process culture to a requested locale and remembers the culture active at
 * construction as the default.
 */
using System.Globalization;

namespace Client.Web.Component.Shared.Misc.Locale;

public class CultureThreadHandler
{
    private string _currentLocale;
    private readonly string _defaultLocale;

    public CultureThreadHandler()
    {
        _currentLocale = CultureInfo.CurrentCulture.ToString();
        _defaultLocale = _currentLocale;
    }

    public void SetLocale(string localeCode)
    {
        // A blank code reverts to that default.
        if (string.IsNullOrWhiteSpace(localeCode))
        {
            localeCode = _defaultLocale;
        }

        if (_currentLocale == localeCode)
        {
            return;
        }

        // An unknown culture name makes CultureInfo throw, and the error is swallowed.
        // _currentLocale is updated only after a successful switch, so the previous culture stays
        // recorded.
        try
        {
            SetCurrentLocale(new CultureInfo(localeCode));

            _currentLocale = localeCode;
        }
        catch
        {
            // ignored
        }
    }

    private static void SetCurrentLocale(CultureInfo culture)
    {
        // The default thread cultures are set as well, so threads started later use the same
        // culture.
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.CurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }
}
