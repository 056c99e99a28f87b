using ElbeRix.Flow.Client.Presenter.Execution.Controls;

namespace Client.ViewModels.Controls
{
#if false // IControlViewModelVisitor.cs holds the fuller copy of this interface (it also visits PlaceholderViewModel).
    /// <summary>
    /// Needs one Visit overload per concrete control view model. Adding a control type means adding
    /// an overload here and updating every visitor.
    /// </summary>
    public interface IControlViewModelVisitor<out T>
    {
        T Visit(BinaryOptionViewModel vm);
        T Visit(CalendarAdderViewModel vm);
        T Visit(ListPresentationListViewModel vm);
        T Visit(CalendarBlurbsViewModel vm);
        T Visit(CalendarDatePickerViewModel vm);
        T Visit(CalendarRowViewModel vm);
        T Visit(CameraViewModel vm);
        T Visit(CheckBoxViewModel vm);
        T Visit(ColumnChartViewModel vm);
        T Visit(DatePickerViewModel vm);
        T Visit(ExternalAppViewModel vm);
        T Visit(FileGalleryButtonViewModel vm);
        T Visit(FileGalleryCategoryViewModel vm);
        T Visit(FileGalleryFileViewModel vm);
        T Visit(FileGalleryHeaderViewModel vm);
        T Visit(GenericNoDataIndicatorViewModel vm);
        T Visit(GpsViewModel vm);
        T Visit(Client.ViewModels.Controls.Grid.GridEmptyViewModel vm);
        T Visit(Client.ViewModels.Controls.Grid.GridHeaderViewModel vm);
        T Visit(Client.ViewModels.Controls.Grid.GridRecordViewModel vm);
        T Visit(Client.ViewModels.Controls.Grid.GridTableViewModel vm);
        T Visit(HeaderViewModel vm);
        T Visit(ImageSelectionHeaderViewModel vm);
        T Visit(ImageSelectionRowViewModel vm);
        T Visit(ImageViewerViewModel vm);
        T Visit(LinkViewModel vm);
        T Visit(ListPresentationCategoryViewModel vm);
        T Visit(ListPresentationItemViewModel vm);
        T Visit(ListPresentationPromptViewModel vm);
        T Visit(Client.ViewModels.Controls.ListSelectionFullscreen.ListSelectionListViewModel vm);
        T Visit(ListSelectionChosenItemViewModel vm);
        T Visit(ListSelectionDisclosureButtonViewModel vm);
        T Visit(ListSelectionInlineCategoryViewModel vm);
        T Visit(ListSelectionInlineItemViewModel vm);
        T Visit(ListSelectionPromptViewModel vm);
        T Visit(MenuSelectionViewModel vm);
        T Visit(NumericViewModel vm);
        T Visit(RecordFieldViewModel vm);
        T Visit(SignatureViewModel vm);
        T Visit(StaticTextViewModel vm);
        T Visit(SubTaskInlineErrandViewModel vm);
        T Visit(SubTaskInlineHeaderViewModel vm);
        T Visit(SubTaskListItemViewModel vm);
        T Visit(TextInputViewModel vm);
        T Visit(TimePickerViewModel vm);
        T Visit(UserStepButtonViewModel vm);
        T Visit(CombinedUserStepButtonsViewModel vm);
    }
#endif

    /// <summary>
    /// Base for all control view models. It holds the presenter so focus changes can be reported
    /// back to it.
    /// </summary>
    public abstract class ControlViewModel : ViewModel
    {
        public event EventHandler OnGotFocus;

        private readonly IControlPresenter _presenter;
        private readonly Action<IControlPresenter> _presenterGotFocus;
        private readonly Action _presenterGotBlurred;

        protected ControlViewModel(
            IControlPresenter presenter,
            Action<IControlPresenter> presenterGotFocus,
            Action presenterGotBlurred = null)
        {
            // Each instance gets a new id, so two controls built from the same presenter still
            // have different ids.
            ControlId = Guid.NewGuid();
            _presenter = presenter;
            _presenterGotFocus = presenterGotFocus;
            _presenterGotBlurred = presenterGotBlurred;
        }

        /// <summary>
        /// Settable from outside, so layout code can assign the column span after construction.
        /// </summary>
        public int ColSpan { get; set; }

        public Guid ControlId { get; }

        public bool ShouldControlRefocus { get; private set; }

        public bool FocusRequested { get; private set; }

        /// <summary>
        /// Reports to the owner that this control's presenter now has focus.
        /// </summary>
        public void FocusControl()
        {
            _presenterGotFocus.Invoke(_presenter);
        }

        public void BlurControl()
        {
            _presenterGotBlurred?.Invoke();
        }

        /// <summary>
        /// Only sets the flag; nothing here resets it.
        /// </summary>
        public void SetActiveFocus()
        {
            ShouldControlRefocus = true;
        }

        public void TakeFocus()
        {
            // Subscribers are told before FocusRequested is set, so handlers still see the earlier
            // value.
            OnGotFocus?.Invoke(this, EventArgs.Empty);
            FocusRequested = true;
        }

        public abstract T Accept<T>(IControlViewModelVisitor<T> visitor);
    }
}
