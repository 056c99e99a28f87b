/*
 * Turns each kind of control presenter into the matching view model, as the implementation of
 * IControlMapper<ControlViewModel>. Every method passes the same focus callback, so whichever
 * control later calls FocusControl reports its own presenter to one owner. Only the fullscreen
 * selection list, menu selection and both text input methods also get the blur callback. Only
 * GridTable gets the screen-width function, text measurer provider, grid size state and column
 * size lookup. For the view models whose constructors appear here, building one also enrols it
 * with its presenter and starts OnInitialize, so a mapper call has side effects.
 */
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Binary;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Adder;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Blurbs;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.DatePicker;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Calendar.Row;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.CheckBox;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ColumnChart;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.DatePicker;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Button;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Category;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.Header;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Empty;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Header;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Record;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Header;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Header;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Row;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageViewer;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Category;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Item;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Prompt;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Choice;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Disclosure;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Inline;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.Prompt;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.NumericInput;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.RecordField;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.StaticText;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.InlineErrand;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.InlineHeader;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.Item;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;

namespace Client.ViewModels.Controls
{
    /// <summary>
    /// Each method returns a new view model and nothing is cached. Calling a method twice for one
    /// presenter therefore gives two view models with different ControlIds, and for the shown
    /// constructors it enrols the presenter again.
    /// </summary>
    internal class ControlViewModelMapper :
        IControlMapper<ControlViewModel>
    {
        /// <summary>
        /// Kept as a delegate rather than a number, so GridTableViewModel can read the width when
        /// it needs it instead of the width at mapper construction.
        /// </summary>
        private readonly Func<int> _getScreenWidth;
        /// <summary>
        /// Shared by every view model built here; ControlViewModel.FocusControl invokes it with
        /// that control's presenter.
        /// </summary>
        private readonly Action<IControlPresenter> _presenterGotFocus;
        /// <summary>
        /// Only four methods pass this on. View models whose constructors give the base only the
        /// focus callback, as CameraViewModel does, keep the base default of null, so their
        /// BlurControl does nothing.
        /// </summary>
        private readonly Action _presenterGotBlurred;
        private readonly ITextMeasurerProvider _textMeasurerProvider;
        /// <summary>
        /// One instance is handed to every GridTableViewModel this mapper creates, so all such
        /// tables share the same size state.
        /// </summary>
        private readonly GridCalculatedSizeState _gridCalculatedSizeState;
        /// <summary>
        /// Also shared across all grid tables from this mapper.
        /// </summary>
        private readonly IColumnSizeLookup _columnSizeLookup;

        /// <summary>
        /// Only stores its arguments; view models are built per call in the methods below.
        /// </summary>
        public ControlViewModelMapper(Func<int> getScreenWidth,
            Action<IControlPresenter> presenterGotFocus,
            Action presenterGotBlurred,
            ITextMeasurerProvider textMeasurerProvider,
            GridCalculatedSizeState gridCalculatedSizeState,
            IColumnSizeLookup columnSizeLookup)
        {
            _getScreenWidth = getScreenWidth;
            _presenterGotFocus = presenterGotFocus;
            _presenterGotBlurred = presenterGotBlurred;
            _textMeasurerProvider = textMeasurerProvider;
            _gridCalculatedSizeState = gridCalculatedSizeState;
            _columnSizeLookup = columnSizeLookup;
        }

        /// <summary>
        /// BinaryOptionViewModel is the class behind the Binary method. Method and class names
        /// differ in several places, for example NumericInput builds NumericViewModel.
        /// </summary>
        public ControlViewModel Binary(IBinaryPresenter presenter)
            => new BinaryOptionViewModel(presenter, _presenterGotFocus);

        public ControlViewModel CalendarAdder(ICalendarAdderPresenter presenter)
            => new CalendarAdderViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The list-presentation grouped list maps to ListPresentationListViewModel, a different
        /// class from the list-selection one further down.
        /// </summary>
        public ControlViewModel ListPresentationGroupedList(IListPresentationListPresenter presenter)
            => new ListPresentationListViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The calendar blurbs, date picker and row view models follow the same two-argument
        /// pattern as CalendarAdder.
        /// </summary>
        public ControlViewModel CalendarBlurbs(ICalendarBlurbsPresenter presenter)
            => new CalendarBlurbsViewModel(presenter, _presenterGotFocus);

        public ControlViewModel CalendarDatePicker(ICalendarDatePickerPresenter presenter)
            => new CalendarDatePickerViewModel(presenter, _presenterGotFocus);

        public ControlViewModel CalendarRow(ICalendarRowPresenter presenter)
            => new CalendarRowViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The Camera, CheckBox, DatePicker and ExternalApp view models created here take only the
        /// focus callback and start their presenter's OnInitialize during construction.
        /// </summary>
        public ControlViewModel Camera(ICameraPresenter presenter)
            => new CameraViewModel(presenter, _presenterGotFocus);

        public ControlViewModel CheckBox(ICheckBoxPresenter presenter)
            => new CheckBoxViewModel(presenter, _presenterGotFocus);

        public ControlViewModel DatePicker(IDatePickerPresenter presenter)
            => new DatePickerViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ExternalApp(IExternalAppPresenter presenter)
            => new ExternalAppViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The four file gallery methods each map one presenter kind to its own view model class.
        /// </summary>
        public ControlViewModel FileGalleryButton(
            IFileGalleryButtonPresenter presenter)
            => new FileGalleryButtonViewModel(presenter, _presenterGotFocus);

        public ControlViewModel FileGalleryCategory(
            IFileGalleryCategoryPresenter presenter)
            => new FileGalleryCategoryViewModel(presenter, _presenterGotFocus);

        public ControlViewModel FileGalleryFile(
            IFileGalleryFilePresenter presenter)
            => new FileGalleryFileViewModel(presenter, _presenterGotFocus);

        public ControlViewModel FileGalleryHeader(
            IFileGalleryHeaderPresenter presenter)
            => new FileGalleryHeaderViewModel(presenter, _presenterGotFocus);

        public ControlViewModel GenericNoDataIndicator(
            IGenericNoDataIndicatorPresenter presenter)
            => new GenericNoDataIndicatorViewModel(presenter, _presenterGotFocus);

        public ControlViewModel Gps(IGpsPresenter presenter)
            => new GpsViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The empty, header and record grid view models take only the focus callback; the layout
        /// inputs go to GridTable alone.
        /// </summary>
        public ControlViewModel GridEmpty(IGridEmptyPresenter presenter)
            => new GridEmptyViewModel(presenter, _presenterGotFocus);

        public ControlViewModel GridHeader(IGridHeaderPresenter presenter)
            => new GridHeaderViewModel(presenter, _presenterGotFocus);

        public ControlViewModel GridRecord(IGridRecordPresenter presenter)
            => new GridRecordViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The only method that needs layout inputs: screen width, text measuring, and the
        /// column-size state and lookup shared by all tables.
        /// </summary>
        public ControlViewModel GridTable(IGridTablePresenter presenter)
            => new GridTableViewModel(presenter, _getScreenWidth, _presenterGotFocus, _textMeasurerProvider, _gridCalculatedSizeState, _columnSizeLookup);

        public ControlViewModel Header(IHeaderPresenter presenter)
            => new HeaderViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// Image selection header and row stay separate view models, each with the focus callback
        /// only.
        /// </summary>
        public ControlViewModel ImageSelectionHeader(
            IImageSelectionHeaderPresenter presenter)
            => new ImageSelectionHeaderViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ImageSelectionRow(
            IImageSelectionRowPresenter presenter)
            => new ImageSelectionRowViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ImageViewer(IImageViewerPresenter presenter)
            => new ImageViewerViewModel(presenter, _presenterGotFocus);

        public ControlViewModel Link(ILinkPresenter presenter)
            => new LinkViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ListPresentationCategory(
            IListPresentationCategoryPresenter presenter)
            => new ListPresentationCategoryViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ListPresentationItem(
            IListPresentationItemPresenter presenter)
            => new ListPresentationItemViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ListPresentationPrompt(
            IListPresentationPromptPresenter presenter)
            => new ListPresentationPromptViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// Comes from the ListSelectionFullscreen namespace and also receives the blur callback,
        /// unlike the inline list selection items.
        /// </summary>
        public ControlViewModel ListSelectionGroupedList(
            IListSelectionListPresenter presenter)
            => new ListSelectionListViewModel(presenter, _presenterGotFocus, _presenterGotBlurred);

        public ControlViewModel ListSelectionChosenItem(
            IListSelectionChosenItemPresenter presenter)
            => new ListSelectionChosenItemViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ListSelectionDisclosureButton(
            IListSelectionDisclosureButtonPresenter presenter)
            => new ListSelectionDisclosureButtonViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ListSelectionInlineCategory(
            IListSelectionInlineCategoryPresenter presenter)
            => new ListSelectionInlineCategoryViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The multi and single inline item methods build the same ListSelectionInlineItemViewModel
        /// with identical arguments. Any difference in mode can only come from the presenter
        /// object.
        /// </summary>
        public ControlViewModel ListSelectionInlineItemMulti(
            IListSelectionInlineItemPresenter presenter)
            => new ListSelectionInlineItemViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ListSelectionInlineItemSingle(
            IListSelectionInlineItemPresenter presenter)
            => new ListSelectionInlineItemViewModel(presenter, _presenterGotFocus);

        public ControlViewModel ListSelectionPrompt(
            IListSelectionPromptPresenter presenter)
            => new ListSelectionPromptViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// Gets the blur callback, like the text inputs and the fullscreen selection list.
        /// </summary>
        public ControlViewModel MenuSelection(IMenuSelectionPresenter presenter)
            => new MenuSelectionViewModel(presenter, _presenterGotFocus, _presenterGotBlurred);

        public ControlViewModel NumericInput(INumericInputPresenter presenter)
            => new NumericViewModel(presenter, _presenterGotFocus);

        public ControlViewModel RecordField(IRecordFieldPresenter presenter)
            => new RecordFieldViewModel(presenter, _presenterGotFocus);

        public ControlViewModel Signature(ISignaturePresenter presenter)
            => new SignatureViewModel(presenter, _presenterGotFocus);

        public ControlViewModel StaticText(IStaticTextPresenter presenter)
            => new StaticTextViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The three subtask methods likewise create one view model per presenter, with no blur
        /// callback.
        /// </summary>
        public ControlViewModel SubTaskInlineErrand(
            ISubTaskInlineErrandPresenter presenter)
            => new SubTaskInlineErrandViewModel(presenter, _presenterGotFocus);

        public ControlViewModel SubTaskInlineHeader(
            ISubTaskInlineHeaderPresenter presenter)
            => new SubTaskInlineHeaderViewModel(presenter, _presenterGotFocus);

        public ControlViewModel SubTaskListItem(
            ISubTaskListItemPresenter presenter)
            => new SubTaskListItemViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// Single-line and multi-line text input share TextInputViewModel and identical arguments,
        /// so the line mode is not chosen here.
        /// </summary>
        public ControlViewModel TextInput(ITextInputPresenter presenter)
            => new TextInputViewModel(presenter, _presenterGotFocus, _presenterGotBlurred);

        public ControlViewModel TextInputMultiLine(ITextInputPresenter presenter)
            => new TextInputViewModel(presenter, _presenterGotFocus, _presenterGotBlurred);

        /// <summary>
        /// TimePicker and UserStepButton follow the plain pattern of presenter plus focus callback.
        /// </summary>
        public ControlViewModel TimePicker(ITimePickerPresenter presenter)
            => new TimePickerViewModel(presenter, _presenterGotFocus);

        public ControlViewModel UserStepButton(IUserStepButtonPresenter presenter)
            => new UserStepButtonViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// CombinedUserStepButtonsViewModel enrols and initializes in its constructor like the
        /// other shown view models, with the focus callback only.
        /// </summary>
        public ControlViewModel CombinedUserStepButtons(ICombinedUserStepButtonsPresenter presenter)
            => new CombinedUserStepButtonsViewModel(presenter, _presenterGotFocus);

        /// <summary>
        /// The chart view model keeps no presenter field of its own, but it still passes the
        /// presenter to the base, so FocusControl can report it.
        /// </summary>
        public ControlViewModel ColumnChart(IColumnChartPresenter presenter) => new ColumnChartViewModel(presenter, _presenterGotFocus);
    }
}
