using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;

/// <summary>
/// A calendar date without time of day.
/// </summary>
public readonly record struct Day(int Year, int Month, int DayOfMonth)
{
    public DateTimeOffset ToDateTimeOffset() => new(Year, Month, DayOfMonth, 0, 0, 0, TimeSpan.Zero);
}

public readonly record struct YearMonth(int Year, int Month);

/// <summary>
/// One titled note shown under a calendar.
/// </summary>
public record CalendarBlurb(string Title, string Content);

/// <summary>
/// How one day of a month is marked: blocked, or with an asterisk or underline colour.
/// </summary>
public record DayStyle(bool IsDayBlocked, IMaybe<ColorCode> AsteriskColor, IMaybe<ColorCode> UnderlineColor)
{
    public static readonly DayStyle Plain = new(false, Actually.No<ColorCode>(), Actually.No<ColorCode>());
}

/// <summary>
/// A month with the marks of its days; days without a mark are plain.
/// </summary>
public record MonthOverview(int Year, int Month, IReadOnlyDictionary<int, DayStyle> DayStyles)
{
    public DayStyle StyleForDay(int dayOfMonth) => DayStyles.GetValueOrDefault(dayOfMonth, DayStyle.Plain);
}
