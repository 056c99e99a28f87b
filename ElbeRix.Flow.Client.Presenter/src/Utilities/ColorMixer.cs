using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Utilities;

/// <summary>
/// Colours derived from an app's colours: the text colour that reads on one, and a colour as a theme shows it.
/// </summary>
public class ColorMixer
{
    public static ColorMixer Instance { get; } = new();

    /// <summary>
    /// Black on a light colour, white on a dark one (by relative luminance, where the contrast to both is equal).
    /// </summary>
    public ColorCode CreateTextColor(ColorCode background) =>
        Luminance(background) > 0.179 ? ColorCode.Black : ColorCode.White;

    /// <summary>
    /// The colour as the theme shows it: as it is in the light theme; in the dark theme a dark colour is mixed
    /// halfway to white so that it stands out from the dark background. False for a text that is no colour.
    /// </summary>
    public bool TryGetColorCodeForTheme(string color, bool isDark, out ColorCode colorCode)
    {
        if (!ColorCode.Parse(color).TryGetValue(out var parsed))
        {
            colorCode = ColorCode.Black;
            return false;
        }

        colorCode = isDark && CreateTextColor(parsed) == ColorCode.White
            ? new ColorCode(Halfway(parsed.Red), Halfway(parsed.Green), Halfway(parsed.Blue))
            : parsed;
        return true;
    }

    private static byte Halfway(byte channel) => (byte)((channel + 255 + 1) / 2);

    private static double Luminance(ColorCode color) =>
        0.2126 * Linear(color.Red) + 0.7152 * Linear(color.Green) + 0.0722 * Linear(color.Blue);

    private static double Linear(byte channel)
    {
        var value = channel / 255.0;
        return value <= 0.03928 ? value / 12.92 : Math.Pow((value + 0.055) / 1.055, 2.4);
    }
}
