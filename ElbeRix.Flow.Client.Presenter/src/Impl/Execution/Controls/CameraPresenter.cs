/*
 * Holds one step variable as a picture taken with the device camera. OnSave stores the picture
 * through the execution's SaveBinary, writes the result through the base Value setter (which tells
 * the step), and then refreshes the view. OnEdit hands this presenter to the annotation show
 * action as querist, mutator and completion listener. Annotation then reads the picture through
 * OpenPicture, writes it back through SavePicture and calls OnAnnotationComplete so the view
 * redraws. OnClear and Validate work on the same Value.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A camera control: the variable is the picture taken (a binary kept by the execution's
/// treasurer). Editing opens the picture for annotation, which saves the edited picture back here;
/// clearing empties it; a required one refuses to move on without a picture.
/// </summary>
public sealed class CameraPresenter : ControlPresenter<ICameraView>, ICameraPresenter, ICameraQuerist, ICameraMutator, IAnnotationCompleteListener
{
    private readonly ICameraService _cameraService;
    private readonly ICameraStrings _cameraStrings;
    private readonly IUserStepStrings _strings;

    public CameraPresenter(ControlContext context, ICameraService cameraService,
        Action<CameraInstanceId, ICameraQuerist, ICameraMutator, IAnnotationCompleteListener> cameraAnnotationShowAction, IErrorDispatcher errorDispatcher,
        ICameraStrings cameraStrings, IUserStepStrings strings) : base(context)
    {
        _cameraService = cameraService;
        _cameraStrings = cameraStrings;
        _strings = strings;
        // Made once per presenter and captured by OnEdit, so every edit of this control opens the
        // annotation view under the same instance id.
        var instanceId = new CameraInstanceId(Guid.NewGuid());
        // The load mask drives view.UpdateProcess with the busy state while the save runs, and the
        // error dispatcher is handed to the action together with it.
        OnSave = context.Actions.Create<FileInputData>(View.LoadMask((view, busy) => view.UpdateProcess(busy)), errorDispatcher, async data =>
        {
            // Input without a direct stream leaves the variable as it was, but the steps below
            // still refresh the view and clear the input state.
            if (data.FileDirectStream.TryGetValue(out var picture))
                await SavePicture(picture);
            // Runs after SavePicture, so BinaryValues.Content reads the binary that was just
            // stored rather than the previous one.
            await View.Show(view => view.UpdateValue(data, BinaryValues.Content(Value)));
            // Clears any required-field error that an earlier Validate put on the view, because a
            // picture is now present.
            await ShowInputState(false, "");
            await View.Show(view => view.OnSaveComplete());
        });
        OnEdit = context.Actions.Create(() =>
        {
            // Without a binary value nothing opens, so the annotation view is never started on an
            // empty control, where OpenPicture would throw.
            if (Value.IsBinary(out _))
                cameraAnnotationShowAction(instanceId, this, this, this);
            return Task.CompletedTask;
        });
        OnClear = context.Actions.Create(() =>
        {
            // Writing Null goes through the base setter, so the step is told and dependents run
            // again; a required camera then fails Validate until a new picture is saved.
            Value = ValueFactory.Instance.Null();
            return View.Show(view => view.SetValue(BinaryValues.Content(Value)));
        });
    }

    public PresenterAction<FileInputData> OnSave { get; }

    public PresenterAction OnEdit { get; }

    public PresenterAction OnClear { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.Camera(this);

    /// <summary>
    /// Refuses only when the control is Required and the value is not a binary; an optional empty
    /// camera moves on.
    /// </summary>
    public override Task<bool> Validate() => Given(!Value.IsBinary(out _), _strings);

    /// <summary>
    /// Content yields a reader only for a binary kept in a StorageToReadonlyTreasureAdapter; any
    /// other value, including null, throws here.
    /// </summary>
    public Task<Stream> OpenPicture() =>
        BinaryValues.Content(Value).TryGetValue(out var open) ? open() : throw new InvalidOperationException("The camera control has no picture.");

    /// <summary>
    /// The assignment happens after the store completes, so the step is notified once, with the
    /// stored binary.
    /// </summary>
    public async Task SavePicture(Func<Task<Stream>> picture) => Value = await Context.Execution.SaveBinary(picture);

    public Task OnAnnotationComplete() => View.Show(view => view.SetValue(BinaryValues.Content(Value)));

    protected override void Initialize(ICameraView view)
    {
        // Camera availability is read once, when the view is initialised, and is not checked again
        // afterwards.
        view.Initialize(_cameraStrings, Label, _cameraService.IsCameraAvailable(), processing: false);
        view.SetValue(BinaryValues.Content(Value));
    }
}
