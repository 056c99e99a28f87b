using ElbeRix.Flow.Client.Presenter.Execution;

namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Writes dates for people: today and yesterday by name, other days by month and day.
/// </summary>
public class DateStringFormatter(SingleTranslationResolver<IDateTimeStrings> strings, TimeProvider timeProvider)
{
    public string ToFriendlyMonthAndDateString(DateTimeOffset date)
    {
        var today = timeProvider.GetLocalNow().Date;
        if (date.Date == today) return strings.Strings.Today;
        if (date.Date == today.AddDays(-1)) return strings.Strings.Yesterday;
        return date.ToString("M");
    }
}
