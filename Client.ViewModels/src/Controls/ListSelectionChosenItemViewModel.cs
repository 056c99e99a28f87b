/*
 * Holds the display state of one chosen item in a list selection and passes its removal on to the
 * presenter. The constructor registers the view with its presenter and then starts the presenter's
 * initialization. The presenter sends text, detail, colour and icon sources back through
 * Initialize. Delete is the only call from this view model back to the presenter.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Choice;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using System;
using System.IO;
using System.Threading.Tasks;


namespace Client.ViewModels.Controls
{
    public class ListSelectionChosenItemViewModel : ControlViewModel, IListSelectionChosenItemView
    {
        private readonly IListSelectionChosenItemPresenter _presenter;

        public IMaybe<ColorCode> ItemColor { get; private set; } = Actually.No<ColorCode>();

        /// <summary>
        /// The icon can come from a URL string or from a factory that opens a stream. Both start
        /// empty, and only Initialize replaces them.
        /// </summary>
        public IMaybe<string> UrlSource { get; private set; } = Actually.No<string>();
        public IMaybe<Func<Task<Stream>>> FileSource { get; private set; } = Actually.No<Func<Task<Stream>>>();

        public ListSelectionChosenItemViewModel(IListSelectionChosenItemPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            // Enrol has to come before OnInitialize.Start, so the presenter already holds this
            // view when its initialization runs.
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        public bool MakeItemStyleSpace { get; private set; }
        public string? Text { get; private set; }
        public string? Detail { get; private set; }
        public bool ContainsImages { get; private set; }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public void Initialize(string text, string detail, IMaybe<ColorCode> itemColor, bool makeItemStyleSpace, IMaybe<string> iconSource, IMaybe<Func<Task<Stream>>> fileIconSource, bool containsImages)
        {
            Text = text;
            Detail = detail;
            ItemColor = itemColor;
            MakeItemStyleSpace = makeItemStyleSpace;
            UrlSource = iconSource;
            FileSource = fileIconSource;
            ContainsImages = containsImages;
            // Only the Text change is announced; the other properties are set without a
            // notification of their own.
            RaisePropertyChanged(nameof(Text));
        }

        public void Delete()
        {
            _presenter.OnDelete.Start();
        }
    }
}
