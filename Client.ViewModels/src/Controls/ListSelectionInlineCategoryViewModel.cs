/*
 * Holds the display state of a collapsible category heading in an inline list selection. The
 * presenter supplies the title and the collapsed state. Toggle sends the user's request to the
 * presenter, and the new state comes back through Update instead of being flipped here.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Inline;
using System;


namespace Client.ViewModels.Controls
{
    public class ListSelectionInlineCategoryViewModel : ControlViewModel, IListSelectionInlineCategoryView
    {
        readonly IListSelectionInlineCategoryPresenter _presenter;

        public ListSelectionInlineCategoryViewModel(IListSelectionInlineCategoryPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);

            _presenter.OnInitialize.Start();
        }

        public void Initialize(string title, bool collapsed)
        {
            Title = title;
            Collapsed = collapsed;
            RaisePropertyChanged("Title");
        }

        /// <summary>
        /// Holds null until Initialize runs, since nothing else assigns it.
        /// </summary>
        public string Title { get; private set; }
        public bool Collapsed { get; private set; }
        public void Update(bool collapsed)
        {
            Collapsed = collapsed;
            RaisePropertyChanged("Collapsed");
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// Collapsed is left as it is here; it changes only when the presenter calls Update.
        /// </summary>
        public void Toggle()
        {
            _presenter.OnToggle.Start();
        }
    }
}
