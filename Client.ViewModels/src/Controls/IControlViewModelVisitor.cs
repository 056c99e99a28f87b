/*
 * Visitor over the control view models, with one Visit overload per concrete view model type. Each
 * view model's Accept passes itself to the visitor, as GridTableViewModel.Accept does, so a caller
 * can produce a result of type T without checking types. T is declared covariant, so a visitor
 * returning a derived type can be used where a visitor of its base result type is expected. Adding
 * a view model type means adding an overload here and implementing it in every visitor.
 */
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;

namespace Client.ViewModels.Controls;

public interface IControlViewModelVisitor<out T>
{
    /// <summary>
    /// The overload is chosen at compile time from the argument's static type, so each Accept must
    /// pass this as its own concrete class.
    /// </summary>
    T Visit(ImageViewerViewModel imageViewer);
    T Visit(TextInputViewModel textInput);
    T Visit(UserStepButtonViewModel userStepButton);
    T Visit(CombinedUserStepButtonsViewModel combinedUserStepButtons);
    T Visit(PlaceholderViewModel placeholder);
    T Visit(HeaderViewModel header);
    T Visit(ListSelectionPromptViewModel listSelectionPromptViewModel);
    T Visit(ListSelectionInlineItemViewModel itemViewModel);
    T Visit(ListSelectionInlineCategoryViewModel categoryViewModel);
    T Visit(StaticTextViewModel staticTextViewModel);
    T Visit(TimePickerViewModel timePickerViewModel);
    T Visit(RecordFieldViewModel recordFieldViewModel);
    T Visit(BinaryOptionViewModel binaryOptionViewModel);
    T Visit(ListSelectionDisclosureButtonViewModel listSelectionDisclosureButtonViewModel);
    /// <summary>
    /// Reached through GridTableViewModel.Accept, which calls visitor.Visit(this).
    /// </summary>
    T Visit(GridTableViewModel gridTableViewModel);
    T Visit(CheckBoxViewModel checkBoxViewModel);
    T Visit(MenuSelectionViewModel menuSelectionViewModel);
    T Visit(DatePickerViewModel datePickerViewModel);
    T Visit(ColumnChartViewModel columnChartViewModel);
    T Visit(LinkViewModel linkViewModel);
    T Visit(NumericViewModel numericViewModel);
    T Visit(CameraViewModel cameraViewModel);
    T Visit(ExternalAppViewModel externalAppViewModel);
    T Visit(GpsViewModel gpsViewModel);
    T Visit(SignatureViewModel signatureViewModel);
    T Visit(ImageSelectionHeaderViewModel imageSelectionHeaderViewModel);
    T Visit(ImageSelectionRowViewModel imageSelectionRowViewModel);
    T Visit(CalendarRowViewModel calendarRowViewModel);
    T Visit(CalendarDatePickerViewModel calendarDatePickerViewModel);
    T Visit(CalendarBlurbsViewModel calendarBlurbsViewModel);
    T Visit(CalendarAdderViewModel calendarAdderViewModel);
    T Visit(FileGalleryHeaderViewModel fileGalleryHeaderViewModel);
    T Visit(FileGalleryFileViewModel fileGalleryFileViewModel);
    T Visit(FileGalleryCategoryViewModel fileGalleryCategoryViewModel);
    T Visit(FileGalleryButtonViewModel fileGalleryButtonViewModel);
    T Visit(SubTaskListItemViewModel subTaskListItemViewModel);
    T Visit(SubTaskInlineHeaderViewModel subTaskInlineHeaderViewModel);
    T Visit(SubTaskInlineErrandViewModel subTaskInlineErrandViewModel);
    
    T Visit(GenericNoDataIndicatorViewModel genericNoDataIndicatorViewModel);
    T Visit(GridEmptyViewModel gridEmptyViewModel);
    T Visit(GridHeaderViewModel gridHeaderViewModel);
    T Visit(GridRecordViewModel gridRecordViewModel);
    T Visit(ListPresentationCategoryViewModel listPresentationCategoryViewModel);
    T Visit(ListPresentationItemViewModel listPresentationItemViewModel);
    T Visit(ListPresentationPromptViewModel listPresentationPromptViewModel);
    T Visit(ListSelectionChosenItemViewModel listSelectionChosenItemViewModel);
    T Visit(ListSelectionListViewModel listSelectionListViewModel);
    T Visit(ListPresentationListViewModel listPresentationListViewModel);
}
