/*
 * Shows a record field that the user cannot edit. The presenter supplies the prompt, value and
 * text size through Initialize, and later value changes through UpdateValue. Nothing here calls
 * back into the presenter, so no reference to it is kept after the constructor registers the view
 * and starts initialization.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.RecordField;
using System;


namespace Client.ViewModels.Controls
{
    public class RecordFieldViewModel : ControlViewModel, IRecordFieldView
    {
        public RecordFieldViewModel(IRecordFieldPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public string? Prompt { get; private set; }
        /// <summary>
        /// Changed only by the presenter; the UI has no way to write it.
        /// </summary>
        public string? Value { get; private set; }
        public bool BigText { get; private set; }

        void IRecordFieldView.Initialize(string prompt, string value, bool bigText, bool focusable)
        {
            Prompt = prompt;
            Value = value;
            BigText = bigText;
            // A single notification, for Prompt, follows all three assignments.
            RaisePropertyChanged("Prompt");
        }

        void IRecordFieldView.UpdateValue(string value)
        {
            Value = value;
            RaisePropertyChanged("Value");
        }
    }
}
