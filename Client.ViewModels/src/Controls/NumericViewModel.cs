/*
 * Runs a numeric entry control. The UI edits Value, whose setter ignores equal values and
 * otherwise starts the presenter's OnChangeValue with the new text. The presenter reports
 * validation through UpdateInputState and replaces the text through UpdateValue. Complete passes
 * the end of input on to OnCompleted. Value stays a string, so no parsing happens here.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.NumericInput;
using System;


namespace Client.ViewModels.Controls
{
    public class NumericViewModel : ControlViewModel, INumericInputView, IControlState
    {
        private readonly INumericInputPresenter _presenter;

        string _value = string.Empty;
        public string ErrorText { get; private set; } = string.Empty;

        public NumericViewModel(INumericInputPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);

            _presenter.OnInitialize.Start();
        }

        public string? Prompt { get; private set; }
        public string Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;

                _value = value;
                _presenter.OnChangeValue.Start(value);
            }
        }
        public bool CanUseCameraScanner { get; private set; }
        public bool ShouldTakeFocus { get; private set; }
        public bool KeyboardComp { get; private set; }
        public bool AllowEmpty { get; private set; }
        public bool HasError { get; private set; }

        public void Complete()
        {
            _presenter.OnCompleted.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public void Initialize(string prompt, string value, bool canUseCameraScanner, bool keyboardComp, bool allowEmpty, bool focusInput)
        {
            Prompt = prompt;
            // Goes through the Value setter, so a starting value that differs from the current
            // text is also sent to the presenter's OnChangeValue. Only Prompt is announced.
            Value = value;
            KeyboardComp = keyboardComp;
            AllowEmpty = allowEmpty;
            ShouldTakeFocus = focusInput;
            CanUseCameraScanner = canUseCameraScanner;
            RaisePropertyChanged("Prompt");
        }
        /// <summary>
        /// The error text defaults to an empty string, so UpdateInputState(false) clears an earlier
        /// message.
        /// </summary>
        public void UpdateInputState(bool error, string text = "")
        {
            HasError = error;
            ErrorText = text;
            RaisePropertyChanged("HasError");
            RaisePropertyChanged("ErrorText");
        }
        public void UpdateValue(string value)
        {
            // Also passes through the setter, so a changed value is sent to OnChangeValue before
            // the Value change is announced.
            Value = value;
            RaisePropertyChanged("Value");
        }
        public void UpdateCanMoveStatus(bool canMovePrevious, bool couldMoveNext)
        {
            // Do nothing since we are always ready for keyboard input.
        }
    }
}
