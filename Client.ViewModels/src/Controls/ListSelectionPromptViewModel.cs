/*
 * Holds the display state of a list selection's prompt and its search filter. Filter moves both
 * ways. The UI writes it through the Filter setter, which starts the presenter's OnChangeFilter.
 * The presenter pushes its value back through UpdateFilter, which raises a Filter change. Both
 * paths skip equal values, so a value that makes a round trip does not start another pass.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Prompt;
using System;


namespace Client.ViewModels.Controls
{
    public class ListSelectionPromptViewModel : ControlViewModel, IListSelectionPromptView
    {
        readonly IListSelectionPromptPresenter _presenter;

        string _filter = string.Empty;

        public ListSelectionPromptViewModel(IListSelectionPromptPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);

            _presenter.OnInitialize.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public void Initialize(string text, bool searchable, string filter, bool canUseCameraScanner, IListSelectionStrings strings)
        {
            Text = text;
            Searchable = searchable;
            // Writes the field directly, so the starting filter is not reported back to the
            // presenter.
            this._filter = filter;
            Strings = strings;
            RaisePropertyChanged(string.Empty);
        }

        public void UpdateFilter(string value)
        {
            if (_filter != value)
            {
                _filter = value;
                RaisePropertyChanged("Filter");
            }
        }

        public string? Text { get; private set; }
        public IListSelectionStrings? Strings { get; private set; }
        public bool Searchable { get; private set; }
        public string Filter { get => _filter; 
            set
            {
                // No property change is raised on this path; only the presenter is told.
                if (_filter != value)
                {
                    _filter = value;
                    _presenter.OnChangeFilter.Start(value);
                }
            } 
        }
    }
}
