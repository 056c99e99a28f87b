/*
 * Binds a check box to its presenter. User toggles go to OnChangeCheckedState, and the presenter
 * sets the starting prompt and state through Initialize.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.CheckBox;

namespace Client.ViewModels.Controls
{
    public class CheckBoxViewModel : ControlViewModel, ICheckBoxView
    {
        private readonly ICheckBoxPresenter _presenter;
        private bool _isChecked;
        public string Prompt { get; private set; }

        public CheckBoxViewModel(ICheckBoxPresenter presenter, Action<IControlPresenter> presenterGotFocus)
            : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);
            _presenter.OnInitialize.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // Equal values return early, so assigning the same state again does not reach the
                // presenter.
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                _presenter.OnChangeCheckedState.Start(value);
            }
        }

        void ICheckBoxView.Initialize(string prompt, bool isChecked)
        {
            // Writes the field rather than the property, so the starting state is not sent back to
            // the presenter as a user change.
            _isChecked = isChecked;
            Prompt = prompt;
            RaisePropertyChanged(nameof(IsChecked));
        }
    }
}
