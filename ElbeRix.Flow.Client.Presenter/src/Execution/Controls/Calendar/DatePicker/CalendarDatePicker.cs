/*
 * Calendar date picker contract. The view is bounded by a minimum and a maximum Day. It is started
 * with the shown month, the months already loaded and the selected day of month, then updated. The
 * presenter takes a chosen day or a month change.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.DatePicker;

public interface ICalendarDatePickerPresenter : IControlPresenter, IViewPresenter<ICalendarDatePickerView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
    PresenterAction<Day> OnChangeDate { get; }
    PresenterAction<YearMonth> OnChangeMonth { get; }
}

public interface ICalendarDatePickerView
{
    void Initialize(Day minDay, Day maxDay);
    void Started(MonthOverview month, IReadOnlyList<MonthOverview> cachedMonths, int selectedDayOfMonth);
    void Update(MonthOverview month, IReadOnlyList<MonthOverview> cachedMonths);
}
