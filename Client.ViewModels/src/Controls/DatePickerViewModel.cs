/*
 * Binds a nullable date to its presenter. Setting Value forwards the date as a maybe through
 * OnSetValue, and the presenter fills in the prompt, strings, empty-allowance and starting date
 * through Initialize.
 */
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.DatePicker;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.ViewModels.Controls
{
    public class DatePickerViewModel: ControlViewModel, IDatePickerView
    {
        private DateTime? _value;
        private readonly IDatePickerPresenter _presenter;

        public DatePickerViewModel(IDatePickerPresenter presenter, Action<IControlPresenter> presenterGotFocus)
            :base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);
            _presenter.OnInitialize.Start();
        }

        public IDateTimeStrings Strings { get; private set; }

        public bool AllowEmpty { get; private set; }
        public bool RequiresValue => !AllowEmpty;

        public string Prompt { get; private set; }

        public DateTime? Value
        {
            get => _value;
            // There is no equality check, so every assignment reaches the presenter, even the same
            // date again; null goes through Actually.FromNullable.
            set
            {
                _value = value;
                _presenter.OnSetValue.Start(Actually.FromNullable(_value));
            }
        }

        public void SetInvalid()
        {
            _presenter.OnSetInvalid.Start();
        }

        public void Clear()
        {
            // Clears the field and raises a change but does not call OnSetValue, so the presenter
            // is not told about the cleared value here.
            _value = null;
            RaisePropertyChanged(nameof(Value));
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
            => visitor.Visit(this);

        void IDatePickerView.Initialize(string title, IMaybe<DateTime> value,
            bool allowEmpty, IDateTimeStrings strings)
        {
            Prompt = title;
            AllowEmpty = allowEmpty;
            // Maps the maybe to a nullable date with null as the fallback; writing the field keeps
            // this value from going back through OnSetValue.
            _value = value.Select(v => new DateTime?(v)).Otherwise(() => new DateTime?());
            Strings = strings;
            RaisePropertyChanged(nameof(Prompt));
        }
    }
}
