/*
 * Runs a single-choice menu control. Initialize and Update turn the presenter's strings into
 * MenuSelectionItemElement entries that carry their position, so ["Red", "Blue"] becomes (Red, 0)
 * and (Blue, 1). When the UI writes SelectedIndex, the index is stored and the presenter's
 * OnSelectedValue is started. Presenter calls write the backing field directly and then announce
 * the change. Complete starts the presenter's OnCompleted.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Client.ViewModels.Controls
{
    /// <summary>
    /// Pairs a menu string with its position in the list; GetIndex exposes that position through
    /// IMenuSelectionItemIndex.
    /// </summary>
    public class MenuSelectionItemElement : IMenuSelectionItemIndex
    {
        public string Text { get; }
        public int Index { get; }

        public MenuSelectionItemElement(string text, int index)
        {
            Text = text;
            Index = index;
        }

        public int GetIndex() => Index;
    }

    public class MenuSelectionViewModel : ControlViewModel, IMenuSelectionView
    {
        private readonly IMenuSelectionPresenter _presenter;

        int _selectedIndex;

        public MenuSelectionViewModel(IMenuSelectionPresenter presenter, Action<IControlPresenter> presenterGotFocus, Action presenterGotBlurred) : base(presenter, presenterGotFocus, presenterGotBlurred)
        {
            _presenter = presenter;
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        public IReadOnlyList<MenuSelectionItemElement>? Values { get; private set; }
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // The field is written before SelectIndex runs, and this setter raises no property
                // change of its own.
                _selectedIndex = value;
                SelectIndex(value);
            }
        }
        /// <summary>
        /// True only when Values is set and the index lies in 0..Count-1. With three values, 2
        /// gives true, while 3 or -1 give false. A null Values makes the lifted comparison false.
        /// </summary>
        public bool HasValidSelection => 
            SelectedIndex >= 0 && 
            SelectedIndex < Values?.Count;

        public string? Prompt { get; private set; }
        public bool ShouldTakeFocus { get; private set; }

        /// <summary>
        /// Public, so a caller can report an index to the presenter without changing SelectedIndex.
        /// </summary>
        public void SelectIndex(int index)
        {
            _presenter.OnSelectedValue.Start(index);
        }

        public void Complete()
        {
            _presenter.OnCompleted.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        void IMenuSelectionView.Initialize(string prompt, IReadOnlyList<string> values, int selectedIndex, IMenuSelectionStrings strings, bool takeFocus)
        {
            Prompt = prompt;
            ShouldTakeFocus = takeFocus;
            List<MenuSelectionItemElement> _innerValues = [];
            _innerValues.AddRange(Enumerable.Select(values, (v, i) => new MenuSelectionItemElement(v, i)));

            Values = new ReadOnlyListAdapter<MenuSelectionItemElement>(_innerValues);
            // Assigned to the field instead of SelectedIndex, so initialization does not send
            // OnSelectedValue back to the presenter. Only "Values" is announced.
            _selectedIndex = selectedIndex;
            RaisePropertyChanged("Values");
        }

        void IMenuSelectionView.Update(IReadOnlyList<string> values, int selectedIndex)
        {
            List<MenuSelectionItemElement> _innerValues = [];
            _innerValues.AddRange(Enumerable.Select(values, (v, i) => new MenuSelectionItemElement(v, i)));

            Values = new ReadOnlyListAdapter<MenuSelectionItemElement>(_innerValues);
            _selectedIndex = selectedIndex;
            RaisePropertyChanged("Values");
        }

        void IMenuSelectionView.UpdateSelectedIndex(int selectedIndex)
        {
            _selectedIndex = selectedIndex;
            RaisePropertyChanged("SelectedIndex");
        }
    }
}
