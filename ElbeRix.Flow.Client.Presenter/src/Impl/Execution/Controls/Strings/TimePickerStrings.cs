/*
 * Supplies the time picker's cancel, clear and OK labels and its invalid-time message, each looked
 * up by Translate under a "TimePicker." key on every read.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class TimePickerStrings(Translations translations) : ITimePickerStrings
{
    public string Cancel => translations.Translate("TimePicker.Cancel", "Cancel");
    public string Clear => translations.Translate("TimePicker.Clear", "Clear");
    public string InvalidTimeInputText => translations.Translate("TimePicker.InvalidTimeInputText", "Invalid time");
    public string OK => translations.Translate("TimePicker.OK", "OK");
}
