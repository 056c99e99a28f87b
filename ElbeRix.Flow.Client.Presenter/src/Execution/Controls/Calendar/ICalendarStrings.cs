/*
 * Localised texts of the calendar controls; it declares no members of its own.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;

public interface ICalendarStrings : IStrings
{
}
