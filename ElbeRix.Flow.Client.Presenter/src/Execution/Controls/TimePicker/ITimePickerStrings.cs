/*
 * Localized labels for the time picker's buttons and its invalid-time message.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;

public interface ITimePickerStrings : IStrings
{
    string Cancel { get; }
    string Clear { get; }
    string InvalidTimeInputText { get; }
    string OK { get; }
}
