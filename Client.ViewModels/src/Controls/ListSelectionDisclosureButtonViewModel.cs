/*
 * Holds the display state of a disclosure button in a list selection and reports clicks back to
 * its presenter. The constructor enrols the view before it starts the presenter's initialization.
 * Initialize and Update are explicit interface members, so the presenter reaches them only through
 * IListSelectionDisclosureButtonView. Both assign the same three values.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Disclosure;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using System;


namespace Client.ViewModels.Controls
{
    public class ListSelectionDisclosureButtonViewModel : ControlViewModel, IListSelectionDisclosureButtonView
    {
        readonly IListSelectionDisclosureButtonPresenter _presenter;

        public IMaybe<ColorCode> ItemColor { get; private set; } = Actually.No<ColorCode>();

        public ListSelectionDisclosureButtonViewModel(IListSelectionDisclosureButtonPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            _presenter.Enrol(this);

            _presenter.OnInitialize.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public string? Text { get; private set; }
        public string? DetailText { get; private set; }
        void IListSelectionDisclosureButtonView.Initialize(string text, IMaybe<string> detailText, IMaybe<ColorCode> itemColor)
        {
            Text = text;
            // A missing detail becomes string.Empty, so DetailText is not null after Initialize or
            // Update.
            DetailText = detailText.Otherwise(() => string.Empty);
            ItemColor = itemColor;
            RaisePropertyChanged("Text");
        }
        void IListSelectionDisclosureButtonView.Update(string text, IMaybe<string> detailText, IMaybe<ColorCode> itemColor)
        {
            Text = text;
            DetailText = detailText.Otherwise(() => string.Empty);
            ItemColor = itemColor;
            // Like Initialize, Update announces only Text, even though all three values were
            // replaced.
            RaisePropertyChanged("Text");
        }

        /// <summary>
        /// Only starts the presenter's OnClicked; no local state changes here.
        /// </summary>
        public void Click()
        {
            _presenter.OnClicked.Start();
        }
    }
}
