/*
 * Kind of a file gallery entry, passed to the file's view at initialization.
 */
namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;

public enum FileGalleryFileType
{
    Image,
    File
}
