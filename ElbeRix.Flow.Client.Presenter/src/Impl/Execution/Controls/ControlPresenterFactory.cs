/*
 * Turns a user step's engine items into step controls. Each item first becomes a ControlContext
 * that carries the step, its own focus decision, the UI runner, the action factory and the
 * execution. The context is then expanded into presenters: a grid in records mode goes through
 * GridRecords, kinds that show as several controls through CreateAll, and every other kind through
 * the private Create as a single presenter. After all items, the list gets a no-data indicator
 * when it is still empty, then the next button. The injected services, strings and show actions
 * are handed to the presenters that use them.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.CameraScanning;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageViewer;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.ErrandList;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.TimePicker;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.CameraScanner;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Flow.Engine.Model.Steps.Controls;
using ElbeRix.Flow.Engine.Runtime.UI;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// Makes the presenters of a user step's controls, one per engine item by its control kind, and the
/// button that moves the step on (a step without controls shows the no-data indicator above it).
/// A kind without a presenter yet gets the unsupported control. The actions open a control's
/// full-screen or sub view: 011 keeps the presenter they hand over, then publishes the id to the
/// execution view's receivers.
/// </summary>
public sealed class ControlPresenterFactory(
    ControlPresenterModes controlPresenterModes,
    AnnotationSupports annotationSupports,
    ITranslatedStringsResolver translatedStringsResolver,
    ICameraScannerService cameraScannerService,
    ICameraService cameraService,
    IFileProviderService fileProviderService,
    IFilePicker filePicker,
    IFilePreviewHandler filePreviewHandler,
    IFileResizer fileResizer,
    IFileReader fileReader,
    IGpsService gpsService,
    ILinkHandlingService linkHandlingService,
    IExternalHandlingService externalHandlingService,
    ISettings settings,
    Action<GridInstanceId, IGridTablePresenter, IGridTableQuerist> gridsShowAllAction,
    Action<GridInstanceId, GridRowId, IGridDetailPresenter> gridOpenRowAction,
    Action<ListSelectionInstanceId, IListSelectionListPresenter> listShowAction,
    Action<SignatureInstanceId, ISignatureFullscreenPresenter> signatureShowAction,
    Action<CameraInstanceId, ICameraQuerist, ICameraMutator, IAnnotationCompleteListener> cameraAnnotationShowAction,
    Action<Guid, IFileGalleryFileQuerist, IFileGalleryFileMutator, FileExtensionType> galleryAnnotationShowAction,
    Action<ExecutionId> openSubworkflowAction,
    Action<Guid, ISubTaskErrandListPresenter> showErrandListAction,
    SoundAndVibrationErrorFeedbackService errorFeedbackService,
    IErrorDispatcher errorDispatcher,
    IDialogViewer dialogViewer,
    IUIThreadRunner uiThreadRunner,
    PresenterActionFactory presenterActionFactory) : IControlPresenterFactory
{
    /// <summary>
    /// The controls of a user step's items, then its button; <paramref name="takesFocus"/> says which
    /// item takes the focus when the step is shown; a grid shown as records gives several; <paramref name="execution"/>
    /// keeps the binary values and runs the errands.
    /// </summary>
    public IReadOnlyList<IStepControl> Create(IReadOnlyList<InteractionItem> items, IUserStepNavigation step, Func<InteractionItem, bool> takesFocus, ColorCode buttonColor,
        GridViewMode gridViewMode, IControlExecution execution)
    {
        // Resolved once per call and shared by every presenter of the step, so the required-field
        // text, no-data text and next-button text come from the same strings.
        var strings = translatedStringsResolver.Resolve<IUserStepStrings>();
        // takesFocus is asked once per item, while its context is built. The records check comes
        // before CreateAll, so a grid in Records mode never reaches GridTablePresenter. ToList
        // builds every presenter once and makes the list mutable for the two Adds below. Example:
        // items [TextInput, Grid] in Records mode give [TextInputPresenter, the GridRecords
        // controls, button].
        var controls = items.Select(item => new ControlContext(item, step, takesFocus(item), uiThreadRunner, presenterActionFactory, execution))
            .SelectMany(context => context.Item.Control.Kind == ControlKind.Grid && gridViewMode == GridViewMode.Records
                ? GridRecords.Of(context, translatedStringsResolver.Resolve<IGridStrings>())
                : CreateAll(context, strings, buttonColor))
            .ToList();
        // Checked before the button is added, so the indicator appears only when the items
        // produced no controls. An empty item list gives [no-data indicator, next button].
        if (controls.Count == 0)
            controls.Add(new GenericNoDataIndicatorPresenter(strings.NoData, uiThreadRunner, presenterActionFactory));
        // The next button is appended last in every case, so the returned list never is empty and
        // the button always follows the controls.
        controls.Add(new UserStepButtonPresenter(step, strings.Next, buttonColor, uiThreadRunner, presenterActionFactory));
        return controls;
    }

    /// <summary>
    /// The presenters of a kind that shows as several controls, else the one presenter of its kind.
    /// </summary>
    private IReadOnlyList<IStepControl> CreateAll(ControlContext context, IUserStepStrings strings, ColorCode buttonColor) => context.Item.Control.Kind switch
    {
        ControlKind.ListSelection => ListSelectionPresenters.Create(context, translatedStringsResolver.Resolve<IListSelectionStrings>(), strings, dialogViewer, listShowAction),
        ControlKind.ListPresentation => ListPresentationPresenters.Create(context, translatedStringsResolver.Resolve<IListSelectionStrings>(), linkHandlingService),
        ControlKind.Calendar => [.. CalendarPresenters.Create(context, strings)],
        ControlKind.ImageSelection => [.. ImageSelectionPresenters.Create(context, strings)],
        ControlKind.FileGallery => new FileGallery(context, new FileGalleryServices(cameraService, fileProviderService, filePreviewHandler, fileResizer, annotationSupports,
            galleryAnnotationShowAction, errorDispatcher, translatedStringsResolver.Resolve<IFileGalleryStrings>(), strings)).Shown,
        _ => [Create(context, strings, buttonColor)],
    };

    // Reached through CreateAll's default branch, so the list-selection, list-presentation,
    // calendar, image-selection and file-gallery kinds never arrive here. A grid gets a
    // GridTablePresenter here whenever the view mode is not Records. Text and multi-line text
    // share one presenter and differ only in the multiline flag. Any kind without a case falls to
    // UnsupportedControlPresenter, which shows the kind's name instead of throwing.
    private IStepControl Create(ControlContext context, IUserStepStrings strings, ColorCode buttonColor) => context.Item.Control.Kind switch
    {
        ControlKind.TextInput => new TextInputPresenter(context, multiline: false, settings.KeyboardCompatibility, strings),
        ControlKind.MultiLineTextInput => new TextInputPresenter(context, multiline: true, settings.KeyboardCompatibility, strings),
        ControlKind.NumericInput => new NumericInputPresenter(context, settings.KeyboardCompatibility, strings),
        ControlKind.CheckBox => new CheckBoxPresenter(context),
        ControlKind.Binary => new BinaryPresenter(context),
        ControlKind.Header => new HeaderPresenter(context),
        ControlKind.StaticText => new StaticTextPresenter(context, settings.StaticTextFocusable),
        ControlKind.RecordField => new RecordFieldPresenter(context, settings.StaticTextFocusable),
        ControlKind.Grid => new GridTablePresenter(context, translatedStringsResolver.Resolve<IGridStrings>(), buttonColor, gridOpenRowAction),
        ControlKind.DatePicker => new DatePickerPresenter(context, translatedStringsResolver.Resolve<IDateTimeStrings>(), strings),
        ControlKind.TimePicker => new TimePickerPresenter(context, translatedStringsResolver.Resolve<ITimePickerStrings>(), strings),
        ControlKind.MenuSelection => new MenuSelectionPresenter(context, translatedStringsResolver.Resolve<IMenuSelectionStrings>(), strings),
        ControlKind.Gps => new GpsPresenter(context, gpsService, translatedStringsResolver.Resolve<IGpsStrings>(), strings),
        ControlKind.ExternalApp => new ExternalAppPresenter(context),
        ControlKind.Link => new LinkPresenter(context, linkHandlingService),
        ControlKind.ImageViewer => new ImageViewerPresenter(context, translatedStringsResolver.Resolve<IImageViewerStrings>()),
        ControlKind.ColumnChart => new ColumnChartPresenter(context),
        ControlKind.Signature => new SignaturePresenter(context, signatureShowAction, errorDispatcher, strings),
        ControlKind.Camera => new CameraPresenter(context, cameraService, cameraAnnotationShowAction, errorDispatcher, translatedStringsResolver.Resolve<ICameraStrings>(), strings),
        ControlKind.SubTask => new SubTaskListItemPresenter(context, showErrandListAction, errorDispatcher, strings),
        _ => new UnsupportedControlPresenter(context, translatedStringsResolver.Resolve<IUnsupportedControlStrings>()),
    };
}
