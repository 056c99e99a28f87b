namespace ElbeRix.Framework.Util;

public static class DateTimeOffsetExtensions
{
    /// <summary>
    /// The short date and short time, as in the format provider's culture (the current one by
    /// default).
    /// </summary>
    public static string ToShortDateAndTimeString(this DateTimeOffset value, IFormatProvider? formatProvider = null) =>
        value.ToString("g", formatProvider);

    public static string ToHoursAndMinutesString(this DateTimeOffset value) => value.ToString("t");
}
