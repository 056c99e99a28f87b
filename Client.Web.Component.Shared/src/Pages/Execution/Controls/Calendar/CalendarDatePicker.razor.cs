/*
 * Renders a static MudBlazor-based date picker bound to a CalendarDatePickerViewModel. Day and
 * month choices go to the model, and each day is drawn as blocked or with asterisk and underline
 * markers taken from the model's month overviews. After the first render it imports a JS
 * resize-listener module, which calls back into OnUserStepContainerResize to switch between one
 * and three visible months. The selected date and displayed month live in fields, seeded from the
 * model once per model through _calendarLoaded. Dispose releases the JS instance, the module and
 * the .NET reference in that order.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.DatePicker;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.Calendar;

public class CalendarDatePicker : BaseControl<CalendarDatePickerViewModel>
{
    [Inject]
    private IViewInjector ViewInjector { get; set; }

    [Inject]
    private IJSRuntime Js { get; set; }

    [Parameter]
    public bool IsExpanded { get; set; }

    [Parameter]
    public string UserStepContainerReference { get; set; } = string.Empty;

    /// <summary>
    /// Number of months the picker shows; OnUserStepContainerResize switches it between 3 and 1 at
    /// a container width of 1000.
    /// </summary>
    private int _visibleMonths = 3;
    /// <summary>
    /// Selected date passed to the picker; OnDateChange compares against it by calendar day to drop
    /// repeated events.
    /// </summary>
    private DateTime? _currentDate = DateTime.Today;
    /// <summary>
    /// First day of the displayed month; every assignment uses day 1, so comparisons only need year
    /// and month.
    /// </summary>
    private DateTime? _visualMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
    /// <summary>
    /// Filled by the reference capture in BuildRenderTree, so it stays null until the picker has
    /// been rendered once.
    /// </summary>
    private Components.CustomDatePicker.MudDatePicker _picker;
    /// <summary>
    /// Set once the date has been seeded from the model; ViewModelChanged clears it so a new model
    /// is seeded again.
    /// </summary>
    private bool _calendarLoaded = false;
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    private IJSObjectReference _instance;
    private DotNetObjectReference<CalendarDatePicker> _currentComponentReference;

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        if (parameters.TryGetValue("IsExpanded", out bool isExpanded))
        {
            IsExpanded = isExpanded;
        }

        if (parameters.TryGetValue("UserStepContainerReference", out string containerReference))
        {
            UserStepContainerReference = containerReference;
        }

        await base.SetParametersAsync(parameters);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Only the first render loads the module and sets up the listener, so there is one JS
            // instance per component.
            _module = await Js.ImportModule("./_content/Client.Web.Component.Shared/WindowResizeListener.js");

            // Without a container reference no listener is registered and the picker keeps showing
            // 3 months.
            if (_module.TryGetValue(out var module) && !string.IsNullOrEmpty(UserStepContainerReference))
            {
                _currentComponentReference = DotNetObjectReference.Create(this);

                _instance = await module.InvokeAsync<IJSObjectReference>("initialize", UserStepContainerReference, _currentComponentReference, "OnUserStepContainerResize");
            }
        }

        // Runs after every render until seeding succeeds, because the model may have no month or
        // selected day yet.
        if (TryGetViewModel(out var model) && !_calendarLoaded)
        {
            var firstMonth = model.Month;

            if (firstMonth is not null && firstMonth.Month > 0 && model.SelectedDayOfMonth > 0)
            {
                _calendarLoaded = true;
                // SelectedDayOfMonth must be a valid day of that month, since the DateTime
                // constructor throws otherwise; e.g. month 5 with day 12 gives day 12 of month 5
                // and a visual month on day 1.
                _currentDate = new DateTime(model.Month!.Year, model.Month.Month, model.SelectedDayOfMonth);
                _visualMonth = new DateTime(model.Month.Year, model.Month.Month, 1);

                await _picker.GoToDate(_currentDate.Value, true);

                // Re-renders so the seeded Date and PickerMonth parameters reach the picker.
                await InvokeAsync(StateHasChanged);
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Until the model has a month and a selected day above zero, nothing is rendered and
        // _picker stays unset.
        if (TryGetViewModel(out var model) && model.Month is not null && model.SelectedDayOfMonth > 0)
        {
            __builder.OpenComponent<Components.CustomDatePicker.MudDatePicker>(0);
            __builder.AddComponentParameter(1, "PickerVariant", global::MudBlazor.PickerVariant.Static);
            __builder.AddComponentParameter(2, "Date", _currentDate);
            __builder.AddComponentParameter(3, "ShowWeekNumbers", true);
            __builder.AddComponentParameter(4, "Margin", global::MudBlazor.Margin.Normal);
            __builder.AddComponentParameter(5, "DisplayMonths", _visibleMonths);
            __builder.AddComponentParameter(6, "DisableToolbar", true);
            // The three day callbacks are called by the picker for each day cell and capture the
            // model from this render.
            __builder.AddComponentParameter(7, "IsDateDisabledFunc", (System.Func<DateTime, bool>)((date) =>
            {
                return IsDayDisabled(model, date);
            }));
            __builder.AddComponentParameter(8, "AdditionalDateClassesFunc", (System.Func<DateTime, string>)((date) =>
            {
                return IsDayReadonly(model, date);
            }));
            // The tuple carries the asterisk color first and the underline color second, as built
            // by GetDayColors.
            __builder.AddComponentParameter(9, "AdditionalDateStylesFunc", (System.Func<DateTime, Tuple<string, string>>)((date) =>
            {
                return GetDayColors(model, date);
            }));
            __builder.AddComponentParameter(10, "Class", "calendarDatePicker");
            __builder.AddComponentParameter(11, "PickerMonth", ReturnMonth());
            __builder.AddComponentParameter(12, "PickerMonthChanged", EventCallback.Factory.Create<DateTime?>(this, OnMonthChange));
            __builder.AddComponentParameter(13, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, OnDateChange));
            __builder.AddComponentParameter(14, "Culture", System.Globalization.CultureInfo.CurrentCulture);
            {
                __builder.AddComponentReferenceCapture(15, (__value) =>
                {
                    _picker = (Components.CustomDatePicker.MudDatePicker)__value;
                });
                __builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Clearing the flag makes the next OnAfterRenderAsync reseed _currentDate and _visualMonth
    /// from the new model.
    /// </summary>
    protected override void ViewModelChanged(CalendarDatePickerViewModel model)
    {
        _calendarLoaded = false;
    }

    /// <summary>
    /// Called from JS by the name passed to "initialize"; a width of 1000 gives one month and 1001
    /// gives three, and the checks skip re-rendering when the count is unchanged.
    /// </summary>
    [JSInvokable]
    public void OnUserStepContainerResize(int width, int height)
    {
        if (width <= 1000 && _visibleMonths != 1)
        {
            _visibleMonths = 1;
            StateHasChanged();
            return;
        }

        if (width > 1000 && _visibleMonths != 3)
        {
            _visibleMonths = 3;
            StateHasChanged();
        }
    }

    private void OnDateChange(DateTime? newDate)
    {
        // Null and a date on the same calendar day as _currentDate are ignored, so time-of-day
        // differences do not reach the model.
        if (newDate is null ||
            (_currentDate.HasValue && _currentDate.Value.Year == newDate.Value.Year && _currentDate.Value.Month == newDate.Value.Month && _currentDate.Value.Day == newDate.Value.Day))
        {
            return;
        }

        ControlFocused();

        _currentDate = newDate;
        // Picking a day also moves the displayed month to that day's month.
        _visualMonth = new DateTime(newDate.Value.Year, newDate.Value.Month, 1);

        // The model only hears of the change when a view model is present.
        TryGetViewModel().IfSome(m =>
            m.ChangeDate(new Day(_currentDate.Value.Year, _currentDate.Value.Month, _currentDate.Value.Day)));
    }

    private void OnMonthChange(DateTime? newDate)
    {
        // Only year and month are compared, so a month event for the month already shown is
        // dropped.
        if (newDate is null ||
            (_visualMonth.HasValue && _visualMonth.Value.Year == newDate.Value.Year && _visualMonth.Value.Month == newDate.Value.Month))
        {
            return;
        }

        ControlFocused();

        _visualMonth = new DateTime(newDate.Value.Year, newDate.Value.Month, 1);

        TryGetViewModel().IfSome(m => m.ChangeMonth(new YearMonth(newDate.Value.Year, newDate.Value.Month)));
    }

    private DateTime? ReturnMonth()
    {
        return _visualMonth;
    }

    private bool IsDayDisabled(CalendarDatePickerViewModel model, DateTime input)
    {
        // Check if any day of the month has been set to blocked in the viewmodel
        if (GetOverview(model, input).TryGetValue(out MonthOverview month) && month.StyleForDay(input.Day).IsDayBlocked)
        {
            return true;
        }

        // Enabled only inside MinDay to MaxDay inclusive, comparing date parts; this also applies
        // to months with no overview.
        if (input.Date >= model.MinDay.ToDateTimeOffset().Date &&
            input.Date <= model.MaxDay.ToDateTimeOffset().Date)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns CSS class names for the day cell: empty with no overview, only the blocked class for
    /// blocked days, and "calendarUnderline calendarAsterisk" when both markers are set.
    /// </summary>
    private string IsDayReadonly(CalendarDatePickerViewModel model, DateTime input)
    {
        string style = string.Empty;

        if (!GetOverview(model, input).TryGetValue(out MonthOverview monthOverview))
        {
            return style;
        }

        var monthStyle = monthOverview.StyleForDay(input.Day);

        if (monthStyle.IsDayBlocked)
        {
            return "calendarBlockedDay";
        }

        if (monthStyle.AsteriskColor.TryGetValue(out _))
        {
            style = "calendarAsterisk";
        }

        if (monthStyle.UnderlineColor.TryGetValue(out _))
        {
            // With an underline and no asterisk the result is "calendarUnderline " with a trailing
            // space.
            style = "calendarUnderline " + style;
        }

        return style;
    }

    /// <summary>
    /// Returns the asterisk and underline web colors as a pair, with an empty string for any color
    /// the day lacks.
    /// </summary>
    private Tuple<string, string> GetDayColors(CalendarDatePickerViewModel model, DateTime input)
    {
        var styleAttr = string.Empty;
        var styleUnderline = string.Empty;

        if (!GetOverview(model, input).TryGetValue(out MonthOverview monthOverview))
        {
            return new Tuple<string, string>(styleAttr, styleUnderline);
        }

        var monthStyle = monthOverview.StyleForDay(input.Day);

        if (monthStyle.AsteriskColor.TryGetValue(out var color))
        {
            styleAttr = color.ToWebColor();
        }

        if (monthStyle.UnderlineColor.TryGetValue(out var underlineColor))
        {
            styleUnderline = underlineColor.ToWebColor();
        }

        return new Tuple<string, string>(styleAttr, styleUnderline);
    }

    /// <summary>
    /// Prefers the model's current month, then a cached month with the same year and month; days of
    /// other displayed months get styles only when cached.
    /// </summary>
    private IMaybe<MonthOverview> GetOverview(CalendarDatePickerViewModel model, DateTime input)
    {
        if (model.Month is not null && model.Month.Year == input.Year && model.Month.Month == input.Month)
        {
            return model.Month.ToSome();
        }
        else if (model.CachedMonths is not null &&
            model.CachedMonths.FirstOrNone(x => x.Year == input.Year && x.Month == input.Month)
                              .TryGetValue(out MonthOverview monthOverview))
        {
            return monthOverview.ToSome();
        }

        return Actually.No<MonthOverview>();
    }

    protected override async ValueTask Dispose(CalendarDatePickerViewModel model)
    {
        // The JS instance is disposed before the module and the .NET reference so the listener
        // stops before its callback target goes away.
        if (_instance is not null)
        {
            await _instance.InvokeVoidAsync("dispose");
            _instance = null;
        }

        // Fields are reset after release so a later call skips what is already gone.
        if (_module.TryGetValue(out var module))
        {
            await module.DisposeAsync();
            _module = Actually.No<IJSObjectReference>();
        }

        if (_currentComponentReference is not null)
        {
            _currentComponentReference?.Dispose();
            _currentComponentReference = null;
        }
    }
}
