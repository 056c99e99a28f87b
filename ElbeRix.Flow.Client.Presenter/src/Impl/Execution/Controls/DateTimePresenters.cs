using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.DatePicker;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A date or time input: its variable is a date-time in the device's time zone (nothing chosen is
/// null). It refuses to move on while the view holds a typed text it could not read, and empty when
/// it is required.
/// </summary>
public abstract class DateTimeInputPresenter<TView> : ControlPresenter<TView> where TView : class
{
    private readonly string _invalidText;
    private readonly IUserStepStrings _strings;
    private bool _invalid;

    protected DateTimeInputPresenter(ControlContext context, string invalidText, IUserStepStrings strings) : base(context)
    {
        _invalidText = invalidText;
        _strings = strings;
        OnSetValue = context.Actions.Create<IMaybe<DateTime>>(chosen =>
        {
            _invalid = false;
            Value = chosen.Select(Written).Otherwise(ValueFactory.Instance.Null);
            return Task.CompletedTask;
        });
        OnSetInvalid = context.Actions.Create(() =>
        {
            _invalid = true;
            return Task.CompletedTask;
        });
    }

    public PresenterAction<IMaybe<DateTime>> OnSetValue { get; }

    public PresenterAction OnSetInvalid { get; }

    protected IMaybe<DateTime> Shown => DateValues.Of(Value);

    public override Task<bool> Validate() => Allow(_invalid || Required && Value.IsNull(), _invalid ? _invalidText : _strings.RequiredField);

    /// <summary>
    /// The variable's value for what the view chose.
    /// </summary>
    protected abstract Value Written(DateTime chosen);
}

/// <summary>
/// A date: the chosen day at midnight.
/// </summary>
public sealed class DatePickerPresenter(ControlContext context, IDateTimeStrings dateTimeStrings, IUserStepStrings strings)
    : DateTimeInputPresenter<IDatePickerView>(context, dateTimeStrings.InvalidDateFormat, strings), IDatePickerPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.DatePicker(this);

    protected override Value Written(DateTime chosen) => ValueFactory.Instance.DateTime(chosen.Date);

    protected override void Initialize(IDatePickerView view) => view.Initialize(Label, Shown.Select(shown => shown.Date), allowEmpty: !Required, dateTimeStrings);
}

/// <summary>
/// A time of day: the chosen time on the day the variable held, or on today.
/// </summary>
public sealed class TimePickerPresenter(ControlContext context, ITimePickerStrings timePickerStrings, IUserStepStrings strings)
    : DateTimeInputPresenter<ITimePickerView>(context, timePickerStrings.InvalidTimeInputText, strings), ITimePickerPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.TimePicker(this);

    protected override Value Written(DateTime chosen) =>
        ValueFactory.Instance.DateTime(Shown.Select(shown => shown.Date).Otherwise(() => DateTime.Today) + chosen.TimeOfDay);

    protected override void Initialize(ITimePickerView view) => view.Initialize(Label, Shown, allowEmpty: !Required, timePickerStrings);
}

/// <summary>
/// A date-time value as the device's local time.
/// </summary>
internal static class DateValues
{
    public static IMaybe<DateTime> Of(Value value) => value.IsDateTime(out var dateTime) ? dateTime.LocalDateTime.ToSome() : Actually.No<DateTime>();
}
