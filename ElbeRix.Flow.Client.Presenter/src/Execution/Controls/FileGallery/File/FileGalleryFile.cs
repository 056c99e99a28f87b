/*
 * Presenter of one file in a file gallery, which acts on initialization and on requests to remove,
 * edit or view the file, and its view.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;

public interface IFileGalleryFilePresenter : IControlPresenter, IViewPresenter<IFileGalleryFileView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnRequestRemoveFile { get; }
    PresenterAction OnRequestEdit { get; }
    PresenterAction OnRequestFileViewer { get; }
}

public interface IFileGalleryFileView
{
    /// <summary>
    /// Deletability, download state and annotation editability all arrive here, and the view
    /// declares no method to change them afterwards.
    /// </summary>
    void Initialize(string name, FileGalleryFileType fileType, bool deletable, bool isDownloading, bool isAnnotationEditable);
}
