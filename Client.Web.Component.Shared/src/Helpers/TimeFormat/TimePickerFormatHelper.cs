/*
 * Derives time picker formatting from the current UI culture's short time pattern. It provides a
 * double-digit format string, whether AM/PM is used, a matching MudBlazor input mask and a
 * DoubleDigitTimeFormatter. Every property is recomputed on each access, so the results follow
 * culture changes.
 */
using MudBlazor;
using System.Globalization;

namespace Client.Web.Component.Shared.Helpers.TimeFormat;

public static class TimePickerFormatHelper
{
    public static IMask GetMudBlazorMask()
    {
        var patternMask = new PatternMask(MaskPattern);
        // The hour letter and 'm' placeholders accept digits, and each 't' placeholder accepts a
        // letter.
        patternMask.MaskChars = [MaskChar.Digit(IsAmPm ? 'h' : 'H'), MaskChar.Digit('m'), MaskChar.Letter('t')];
        return patternMask;
    }

    public static string TimeFormat => 
        ConvertToDoubleDigitMask(CultureInfo.CurrentUICulture.DateTimeFormat.ShortTimePattern);

    public static bool IsAmPm => TimeFormat.Contains('t');

    /// <summary>
    /// The format passed in is already padded, so the formatter's own padding leaves it unchanged.
    /// </summary>
    public static DoubleDigitTimeFormatter DoubleDigitFormatter => 
        new (TimeFormat, CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator, CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator);

    private static string ConvertToDoubleDigitMask(string mask)
    {
        var hourChar = mask.Contains('H') ? 'H' : 'h';
        if (mask.Count(x => x == hourChar) == 1)
        {
            mask = mask.Insert(mask.IndexOf(hourChar), hourChar.ToString());
        }
        if (mask.Count(x => x == 'm') == 1)
        {
            mask = mask.Insert(mask.IndexOf('m'), "m");
        }
        return mask;
    }

    private static string MaskPattern =>
        CreateMaskPattern(TimeFormat, CultureInfo.CurrentUICulture.DateTimeFormat.AMDesignator, CultureInfo.CurrentUICulture.DateTimeFormat.PMDesignator);

    /// <summary>
    /// Matches the number of 't' placeholders to the longer designator, so "hh:mm t" with "AM" and
    /// "PM" becomes "hh:mm tt". Patterns without 't' are returned unchanged.
    /// </summary>
    private static string CreateMaskPattern(string mask, string am, string pm)
    {
        var currentCount = mask.Count(x => x == 't');
        if (currentCount == 0)
        {
            return mask;
        }
        var correctCount = Math.Max(am.Length, pm.Length);
        if (currentCount == correctCount)
        {
            return mask;
        }
        if (correctCount <= currentCount)
        {
            return mask.Remove(mask.IndexOf('t'), currentCount - correctCount);
        }
        return mask.Insert(mask.IndexOf('t'), new string('t', correctCount - currentCount));
    }
}
