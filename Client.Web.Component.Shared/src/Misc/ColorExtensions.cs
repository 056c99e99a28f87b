/*
 * Formats a color as a CSS hex string with two uppercase digits per channel, e.g. red 255, green
 * 0, blue 128 gives #FF0080.
 */
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.Web.Component.Shared.Misc;

public static class ColorExtensions
{
    public static string ToWebColor(this ColorCode colorCode)
    {
        return $"#{colorCode.Red:X2}{colorCode.Green:X2}{colorCode.Blue:X2}";
    }
}
