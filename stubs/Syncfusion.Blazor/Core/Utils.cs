// Stands in for Syncfusion.Blazor's colour helpers: an rgb(a) text to numbers, and numbers to hex.
using System.Globalization;

namespace Syncfusion.Blazor.Core;

public static class Utils
{
    /// <summary>"rgba(255, 0, 0, 1)" gives [255, 0, 0, 1]; null or text without numbers gives an empty array.</summary>
    public static double[] ConvertRgbToNumberArray(string? value)
    {
        if (string.IsNullOrEmpty(value))
            return [];
        var start = value.IndexOf('(');
        var end = value.IndexOf(')');
        if (start < 0 || end < start)
            return [];
        return value[(start + 1)..end].Split(',').Select(part => double.Parse(part.Trim(), CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>The first three numbers as "#rrggbb"; fewer than three give an empty text.</summary>
    public static string RgbToHex(double[] value)
    {
        if (value.Length < 3)
            return string.Empty;
        return "#" + string.Concat(value.Take(3).Select(part => ((int)Math.Round(part)).ToString("x2", CultureInfo.InvariantCulture)));
    }
}
