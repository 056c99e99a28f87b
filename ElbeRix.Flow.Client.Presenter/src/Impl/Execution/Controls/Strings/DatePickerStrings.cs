/*
 * Takes the translations but reads none and holds no texts.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class DatePickerStrings : IDatePickerStrings
{
    public DatePickerStrings(Translations translations) { }
}
