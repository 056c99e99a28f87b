/*
 * Holds the state of a calendar date picker: the allowed day range, the shown month, the selected
 * day and a cache of month overviews. ChangeDate and ChangeMonth send the user's changes to the
 * presenter, while Initialize, Started, Update and MonthStylesChanged bring the presenter's
 * results back in. Initialize stores the range and then starts the presenter's started step.
 */
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.DatePicker;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls;

public class CalendarDatePickerViewModel : ControlViewModel, ICalendarDatePickerView
{
    private readonly ICalendarDatePickerPresenter _presenter;

    public IReadOnlyList<MonthOverview> CachedMonths { get; private set; } = [];

    public CalendarDatePickerViewModel(ICalendarDatePickerPresenter presenter,
        Action<IControlPresenter> presenterGotFocus) : base(
        presenter, presenterGotFocus
    )
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public Day MaxDay { get; private set; }
    public Day MinDay { get; private set; }
    public int SelectedDayOfMonth { get; private set; }
    public MonthOverview Month { get; private set; }

    public void ChangeDate(Day date)
    {
        _presenter.OnChangeDate.Start(date);
    }

    public void ChangeMonth(YearMonth month)
    {
        _presenter.OnChangeMonth.Start(month);
    }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

    public void Initialize(Day minDay, Day maxDay)
    {
        MinDay = minDay;
        MaxDay = maxDay;
        _presenter.OnStarted.Start();
        RaisePropertyChanged(nameof(MinDay));
    }

    public void Started(MonthOverview month,
        IReadOnlyList<MonthOverview> cachedMonths, int selectedDayOfMonth)
    {
        Month = month;
        // ToList copies the incoming months into a new list, so later changes to the caller's list
        // don't reach CachedMonths.
        CachedMonths = cachedMonths.ToList();
        SelectedDayOfMonth = selectedDayOfMonth;
        RaisePropertyChanged(nameof(Month));
    }

    public void Update(MonthOverview month,
        IReadOnlyList<MonthOverview> cachedMonths)
    {
        Month = month;
        CachedMonths = cachedMonths.ToList();
        RaisePropertyChanged(nameof(CachedMonths));
    }

    public void MonthStylesChanged(MonthOverview month)
    {
        Month = month;
        // Finds the cached entry with the same year and month and swaps in the restyled overview
        // at that index. With no match the cache is left as it was, though Month is still replaced
        // and the notice is still raised.
        if (CachedMonths.FirstIndexOrNone(m => m.Year == month.Year
                                               && m.Month == month.Month
            ).TryGetValue(out var index))
        {
            CachedMonths = CachedMonths.ReplacingRange(index, 1, month.Yield());
        }

        RaisePropertyChanged(nameof(CachedMonths));
    }
}
