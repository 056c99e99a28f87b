/*
 * Texts a file gallery shows: browse and drop-area texts, a resize title, and labels for images
 * and files.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;

public interface IFileGalleryStrings : IStrings
{
    string Browse { get; }
    string FileDropAreaText { get; }
    string ResizeTitle { get; }
    string Images { get; }
    string Files { get; }
}
