/*
 * Shows a static text control. The presenter hands over a StyledText through Initialize, and the
 * StyledText setter announces each assignment. The presenter is used only in the constructor, to
 * register the view and start initialization, so no reference to it is kept.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.StaticText;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Framework.Util;
using System;


namespace Client.ViewModels.Controls
{
    public class StaticTextViewModel : ControlViewModel, IStaticTextView
    {
        private StyledText? _styledText;

        public StaticTextViewModel(IStaticTextPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public StyledText? StyledText
        {
            get => _styledText; 
            // Raises the change on every assignment, including one that repeats the current value.
            private set { 
                _styledText = value;
                RaisePropertyChanged("StyledText");
            }
        }

        public void Initialize(StyledText text, bool focusable)
        {
            StyledText = text;
        }
    }
}
