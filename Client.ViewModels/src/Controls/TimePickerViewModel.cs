/*
 * Time selection control bound to a time-picker presenter. Every write to Value, whether from the
 * UI, from Clear or from Initialize, stores the nullable time, starts the presenter's set-value
 * command with it converted to an optional value, and raises a change. SetInvalid reports an
 * invalid entry to the presenter without touching Value.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls;

public class TimePickerViewModel
    : ControlViewModel,
        ITimePickerView
{
    private readonly ITimePickerPresenter _presenter;

    public TimePickerViewModel(
        ITimePickerPresenter presenter,
        Action<IControlPresenter>? presenterGotFocus
    )
        : base(presenter, presenterGotFocus)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }

    private DateTime? value;

    public DateTime? Value
    {
        get => value;
        set
        {
            // No equality check, so writing the same time again still starts the set-value
            // command.
            this.value = value;
            _presenter.OnSetValue.Start(Actually.FromNullable(value));
            RaisePropertyChanged(nameof(Value));
        }
    }

    public ITimePickerStrings Strings { get; private set; }
    public string Prompt { get; private set; }
    public bool AllowEmpty { get; private set; }
    /// <summary>
    /// Derived from AllowEmpty and raises no change of its own.
    /// </summary>
    public bool RequiresValue => !AllowEmpty;

    public void SetInvalid()
    {
        _presenter.OnSetInvalid.Start();
    }

    public void Clear()
    {
        Value = null;
    }

    void ITimePickerView.Initialize(
        string title,
        IMaybe<DateTime> value,
        bool allowEmpty,
        ITimePickerStrings strings
    )
    {
        Prompt = title;
        // An empty optional becomes null. Assigning through the setter also sends the value back
        // to the presenter during initialization, before AllowEmpty and Strings are set.
        Value = value.Select(v => (DateTime?)v).Otherwise(() => null);
        AllowEmpty = allowEmpty;
        Strings = strings;
    }
}
