using System.Globalization;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Adder;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Blurbs;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.DatePicker;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Row;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A calendar control: its options are the entries (records <c>{date, title, note, color, blocked}</c>),
/// its variable the day the user chooses. It shows as the month picker (entry days underlined in
/// their colour, blocked days not to be chosen), the notes of the chosen day's entries, a row per
/// entry and, last, its label as the adder, enabled once a free day is chosen.
/// </summary>
public static class CalendarPresenters
{
    public static IEnumerable<IStepControl> Create(ControlContext context, IUserStepStrings strings)
    {
        var calendar = new CalendarEntries(context.Item.Options);
        yield return new CalendarDatePickerPresenter(context, calendar, strings);
        yield return new CalendarBlurbsPresenter(context, calendar);
        foreach (var entry in calendar.Entries)
            yield return new CalendarRowPresenter(context, entry);
        yield return new CalendarAdderPresenter(context, calendar);
    }
}

public sealed record CalendarEntry(DateTime Date, string Title, string Note, IMaybe<ColorCode> Color, bool Blocked);

/// <summary>
/// The entries of a calendar control in date order, the marks of a month's days, and the news that
/// another day was chosen.
/// </summary>
public sealed class CalendarEntries(IReadOnlyList<Value> options)
{
    public IReadOnlyList<CalendarEntry> Entries { get; } = [.. options
        .Where(option => option.Field("date").IsDateTime(out _))
        .Select(option => new CalendarEntry(DateValues.Of(option.Field("date")).Otherwise(DateTime.Today), ValueTexts.Of(option.Field("title")),
            ValueTexts.Of(option.Field("note")), option.Field("color").Text().Bind(ColorCode.Parse), option.Field("blocked").IsBoolean(out var blocked) && blocked))
        .OrderBy(entry => entry.Date)];

    public Receiver Chosen { get; } = new();

    public MonthOverview Month(YearMonth month) => new(month.Year, month.Month, Entries
        .Where(entry => entry.Date.Year == month.Year && entry.Date.Month == month.Month)
        .GroupBy(entry => entry.Date.Day)
        .ToDictionary(day => day.Key, day => new DayStyle(day.Any(entry => entry.Blocked), Actually.No<ColorCode>(),
            day.First().Color.Otherwise(ColorCode.Black).ToSome())));

    /// <summary>
    /// The month and the two after it, as the view shows up to three at once.
    /// </summary>
    public IReadOnlyList<MonthOverview> MonthsFrom(YearMonth month) =>
        [.. Enumerable.Range(0, 3).Select(later => new DateTime(month.Year, month.Month, 1).AddMonths(later)).Select(first => Month(new YearMonth(first.Year, first.Month)))];

    public IReadOnlyList<CalendarBlurb> Blurbs(IMaybe<DateTime> chosen) =>
        [.. OnDay(chosen).Select(entry => new CalendarBlurb(entry.Title, entry.Note))];

    public bool IsFree(IMaybe<DateTime> chosen) => chosen.IsSome() && !OnDay(chosen).Any(entry => entry.Blocked);

    /// <summary>
    /// From the year before the first of the shown day and the entries to the year after the last.
    /// </summary>
    public (Day First, Day Last) Range(DateTime shown)
    {
        var years = Entries.Select(entry => entry.Date.Year).Append(shown.Year).ToList();
        return (new Day(years.Min() - 1, 1, 1), new Day(years.Max() + 1, 12, 31));
    }

    private IEnumerable<CalendarEntry> OnDay(IMaybe<DateTime> chosen) =>
        Entries.Where(entry => chosen.SelectOrFalse(day => day.Date == entry.Date.Date));
}

/// <summary>
/// The month picker of a calendar: it shows the chosen day's month (today's while none is chosen)
/// and writes the day the user picks.
/// </summary>
public sealed class CalendarDatePickerPresenter : ControlPresenter<ICalendarDatePickerView>, ICalendarDatePickerPresenter
{
    private readonly CalendarEntries _calendar;
    private readonly IUserStepStrings _strings;

    public CalendarDatePickerPresenter(ControlContext context, CalendarEntries calendar, IUserStepStrings strings) : base(context)
    {
        _calendar = calendar;
        _strings = strings;
        OnStarted = context.Actions.Create(() =>
        {
            var month = new YearMonth(Shown.Year, Shown.Month);
            return View.Show(view => view.Started(calendar.Month(month), calendar.MonthsFrom(month), Shown.Day));
        });
        OnChangeDate = context.Actions.Create<Day>(day =>
        {
            Value = ValueFactory.Instance.DateTime(new DateTime(day.Year, day.Month, day.DayOfMonth));
            calendar.Chosen.Publish();
            return Task.CompletedTask;
        });
        OnChangeMonth = context.Actions.Create<YearMonth>(month => View.Show(view => view.Update(calendar.Month(month), calendar.MonthsFrom(month))));
    }

    public PresenterAction OnStarted { get; }

    public PresenterAction<Day> OnChangeDate { get; }

    public PresenterAction<YearMonth> OnChangeMonth { get; }

    private DateTime Shown => DateValues.Of(Value).Otherwise(() => DateTime.Today);

    public override T Select<T>(IControlMapper<T> mapper) => mapper.CalendarDatePicker(this);

    public override Task<bool> Validate() => Given(Value.IsNull(), _strings);

    protected override void Initialize(ICalendarDatePickerView view)
    {
        var (first, last) = _calendar.Range(Shown);
        view.Initialize(first, last);
    }
}

/// <summary>
/// The notes of the entries on the chosen day.
/// </summary>
public sealed class CalendarBlurbsPresenter : ControlPresenter<ICalendarBlurbsView>, ICalendarBlurbsPresenter
{
    public CalendarBlurbsPresenter(ControlContext context, CalendarEntries calendar) : base(context)
    {
        OnStarted = context.Actions.Create(() => View.Show(view => view.Started(calendar.Blurbs(DateValues.Of(Value)))));
        calendar.Chosen.Subscribe(() => View.Show(view => view.Update(calendar.Blurbs(DateValues.Of(Value)))));
    }

    public PresenterAction OnStarted { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.CalendarBlurbs(this);

    protected override void Initialize(ICalendarBlurbsView view) => view.Initialize();
}

/// <summary>
/// One entry of a calendar: its colour, title and day.
/// </summary>
public sealed class CalendarRowPresenter : ControlPresenter<ICalendarRowView>, ICalendarRowPresenter
{
    private readonly CalendarEntry _entry;

    public CalendarRowPresenter(ControlContext context, CalendarEntry entry) : base(context)
    {
        _entry = entry;
        OnStarted = context.Actions.Create(() => View.Show(view => view.Started(entry.Title, entry.Date.ToString("d", CultureInfo.CurrentCulture))));
    }

    public PresenterAction OnStarted { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.CalendarRow(this);

    protected override void Initialize(ICalendarRowView view) => view.Initialize(_entry.Color);
}

/// <summary>
/// The calendar's label, enabled while the chosen day is free.
/// </summary>
public sealed class CalendarAdderPresenter : ControlPresenter<ICalendarAdderView>, ICalendarAdderPresenter
{
    public CalendarAdderPresenter(ControlContext context, CalendarEntries calendar) : base(context)
    {
        OnStarted = context.Actions.Create(() => View.Show(view => view.Started(calendar.IsFree(DateValues.Of(Value)))));
        calendar.Chosen.Subscribe(() => View.Show(view => view.UpdateEnabledness(calendar.IsFree(DateValues.Of(Value)))));
    }

    public PresenterAction OnStarted { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.CalendarAdder(this);

    protected override void Initialize(ICalendarAdderView view) => view.Initialize(Label);
}
