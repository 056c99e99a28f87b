using ElbeRix.Flow.Client.Presenter.Execution.Annotation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The picture an annotation edits.
/// </summary>
public interface IAnnotationQuerist
{
    Task<Stream> OpenPicture();
}

/// <summary>
/// Keeps the edited picture in the place of the one opened.
/// </summary>
public interface IAnnotationMutator
{
    Task SavePicture(Func<Task<Stream>> picture);
}

/// <summary>
/// The annotation of a camera control's picture.
/// </summary>
public sealed class AnnotationCameraBridge(ICameraQuerist querist, ICameraMutator mutator) : IAnnotationQuerist, IAnnotationMutator
{
    public Task<Stream> OpenPicture() => querist.OpenPicture();

    public Task SavePicture(Func<Task<Stream>> picture) => mutator.SavePicture(picture);
}

/// <summary>
/// The annotation of a picture of a file gallery.
/// </summary>
public sealed class AnnotationFileGalleryFileBridge(IFileGalleryFileQuerist querist, IFileGalleryFileMutator mutator) : IAnnotationQuerist, IAnnotationMutator
{
    public Task<Stream> OpenPicture() => querist.OpenFile();

    public Task SavePicture(Func<Task<Stream>> picture) => mutator.SaveFile(picture);
}

/// <summary>
/// The annotation view: it starts with the control's picture; a save keeps the edited picture as
/// the control's (busy meanwhile), tells the listener and closes the view.
/// </summary>
public sealed class AnnotationPresenter : IAnnotationPresenter
{
    private readonly EnrolledView<IAnnotationView> _view;

    public AnnotationPresenter(IAnnotationQuerist querist, IAnnotationMutator mutator, IMaybe<IAnnotationCompleteListener> listener,
        IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IAnnotationView>(uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(() => _view.Show(view => view.Initialize(busy: false)));
        OnStarted = presenterActionFactory.Create(() => _view.Show(view => view.Started(querist.OpenPicture)));
        OnSave = presenterActionFactory.Create<Func<Task<Stream>>>(async picture =>
        {
            await _view.Show(view => view.UpdateProcess(true));
            try
            {
                await mutator.SavePicture(picture);
                if (listener.TryGetValue(out var completed))
                    await completed.OnAnnotationComplete();
                await _view.Show(view => view.Close());
            }
            finally
            {
                await _view.Show(view => view.UpdateProcess(false));
            }
        });
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction OnStarted { get; }

    public PresenterAction<Func<Task<Stream>>> OnSave { get; }

    public Unenroller Enrol(IAnnotationView view) => _view.Enrol(view, _ => { });
}
