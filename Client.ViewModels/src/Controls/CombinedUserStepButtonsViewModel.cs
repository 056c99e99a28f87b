/*
 * Exposes a list of user-step buttons supplied by the presenter and reports clicks back to it by
 * index.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;

namespace Client.ViewModels.Controls
{
    public class CombinedUserStepButtonsViewModel :
        ControlViewModel,
        ICombinedUserStepButtonsView
    {
        private readonly ICombinedUserStepButtonsPresenter _presenter;

        public CombinedUserStepButtonsViewModel(
            ICombinedUserStepButtonsPresenter presenter,
            Action<IControlPresenter> presenterGotFocus)
            : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);
            _presenter.OnInitialize.Start();
        }

        public IReadOnlyList<UserStepButtonItem> Buttons { get; private set; }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

        public void Click(int index)
        {
            // The index is passed on unchanged, with no check against Buttons here.
            _presenter.OnClicked.Start(index);
        }

        public void Initialize(
            IReadOnlyList<UserStepButtonItem> buttons)
        {
            Buttons = buttons;
            RaisePropertyChanged(nameof(Buttons));
        }

        public void UpdateEnabledness()
        {
            // Raises a change for Buttons without assigning a new list, so listeners hear about
            // Buttons again even though the list reference is the same.
            RaisePropertyChanged(nameof(Buttons));
        }
    }
}
