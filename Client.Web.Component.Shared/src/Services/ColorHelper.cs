/*
 * Turns colour strings into CSS-ready values using ColorCode and ColorMixer. Any string that
 * ColorCode cannot parse is treated as white. Contrast colours come from ColorMixer's text-colour
 * rule. Instance holds one shared helper, created on first access without locking.
 */
using ElbeRix.Flow.Client.Presenter.Utilities;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.Web.Component.Shared.Services
{
    public class ColorHelper : IColorHelper
    {
        private static IColorHelper? _colorMixer;
        public static IColorHelper Instance => _colorMixer ??= new ColorHelper();

        public string GetContrastRgbColor(string color)
        {
            var contrastColor = ColorMixer.Instance.CreateTextColor(GetColorCode(color));
            return
                $"rgb({contrastColor.Red}, {contrastColor.Green}, {contrastColor.Blue})";
        }

        private static ColorCode GetColorCode(string color)
        {
            // Falls back to ColorCode.White when parsing fails, so GetRgbColor and both contrast
            // methods never fail on bad input.
            return ColorCode.Parse(color).Match<ColorCode>(x => x, () => ColorCode.White);
        }

        public string GetHexCodeForTheme(string color, bool isDark)
        {
            // When ColorMixer has no theme mapping for the colour, the input string is returned
            // unchanged.
            if (!ColorMixer.Instance.TryGetColorCodeForTheme(color, isDark, out var colorCode))
                return color;

            // X2 writes each channel as two uppercase hex digits. For example, red 10, green 200
            // and blue 0 become "#0AC800".
            return $"#{colorCode.Red:X2}{colorCode.Green:X2}{colorCode.Blue:X2}";
        }

        /// <summary>
        /// Uses exact, case-sensitive string comparison against four keywords.
        /// </summary>
        public bool IsWebColorKeyWord(string color) =>
            color == "currentColor" || color == "none" || color == "transparent" || color == "inherent";

        public string GetRgbColor(string color)
        {
            var colorCode = GetColorCode(color);
            return $"rgb({colorCode.Red}, {colorCode.Green}, {colorCode.Blue})";
        }

        public ColorCode GetContrastColorCode(string color)
        {
            return ColorMixer.Instance.CreateTextColor(GetColorCode(color));
        }
    }
}
