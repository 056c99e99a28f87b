/*
 * Holds the display and selection state of one item in an inline list selection. The presenter
 * supplies texts, colour, icon sources and the first selection through Initialize, and later
 * selection changes through UpdateSelectedness. When the UI writes IsSelected, the presenter's
 * OnToggle is started. Presenter-side updates write the backing field directly, so they do not
 * come back as another toggle.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Inline;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using System;
using System.IO;
using System.Threading.Tasks;


namespace Client.ViewModels.Controls
{
    public class ListSelectionInlineItemViewModel : ControlViewModel, IListSelectionInlineItemView
    {
        readonly IListSelectionInlineItemPresenter _presenter;

        bool _selected;

        public IMaybe<ColorCode> Color { get; private set; } = Actually.No<ColorCode>();

        public IMaybe<Func<Task<Stream>>> FileIconSource { get; private set; } = Actually.No<Func<Task<Stream>>>();
        public IMaybe<string> IconSource { get; private set; } = Actually.No<string>();

        public ListSelectionInlineItemViewModel(IListSelectionInlineItemPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);

            _presenter.OnInitialize.Start();
        }

        public string? LargeText { get; private set; }
        public string? SmallText { get; private set; }
        public bool AllowMultiSelect { get; private set; }
        public bool MakeItemStyleSpace { get; private set; }
        public bool ContainsImages { get; private set; }

        public bool IsSelected
        {
            get => _selected;
            set
            {
                // If they click again, we have to tell presenter
                _presenter.OnToggle.Start();
                // The bound value is stored only after the toggle has been started. The presenter
                // can still replace it later through UpdateSelectedness.
                _selected = value;
            }
        }

        public void Initialize(string largeText, string smallText, bool isSelected, bool allowMultiSelection, IMaybe<ColorCode> itemColor, bool makeItemStyleSpace, IMaybe<string> iconSource, IMaybe<Func<Task<Stream>>> fileIconSource, bool containsImages, bool isFirstItemOfCategory, bool isLastItemOfCategory)
        {
            LargeText = largeText;
            SmallText = smallText;
            MakeItemStyleSpace = makeItemStyleSpace;
            AllowMultiSelect = allowMultiSelection;
            Color = itemColor;
            IconSource = iconSource;
            FileIconSource = fileIconSource;
            ContainsImages = containsImages;
            // Writes the field instead of IsSelected, so initialization does not start OnToggle.
            _selected = isSelected;
            // Raised with an empty name instead of a property name; under the
            // INotifyPropertyChanged convention this marks all properties as changed.
            RaisePropertyChanged(string.Empty);
        }

        public void UpdateSelectedness(bool selected, bool allowMultiSelect)
        {
            _selected = selected;
            // Only IsSelected is announced, and AllowMultiSelect keeps the value it got from
            // Initialize.
            RaisePropertyChanged("IsSelected");
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
