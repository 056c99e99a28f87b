using System.Globalization;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Values;

/// <summary>
/// An opaque RGB colour.
/// </summary>
public record ColorCode(byte Red, byte Green, byte Blue)
{
    public static readonly ColorCode Black = new(0, 0, 0);
    public static readonly ColorCode White = new(255, 255, 255);

    /// <summary>
    /// Reads "#RRGGBB" or "RRGGBB"; anything else is no colour.
    /// </summary>
    public static IMaybe<ColorCode> Parse(string text)
    {
        var hex = text.TrimStart('#');
        if (hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
            return Actually.No<ColorCode>();
        return new ColorCode((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb).ToSome();
    }

    public string ToWebColor() => $"#{Red:X2}{Green:X2}{Blue:X2}";
}
