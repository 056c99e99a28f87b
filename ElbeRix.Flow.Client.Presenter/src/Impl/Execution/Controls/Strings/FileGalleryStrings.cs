/*
 * Supplies the file gallery's texts and, through the same instance, the resize texts. All of them
 * are looked up by Translate under "FileGallery." keys on every read.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class FileGalleryStrings(Translations translations) : IFileGalleryStrings, IResizeStrings
{
    public string Browse => translations.Translate("FileGallery.Browse", "Browse");
    public string FileDropAreaText => translations.Translate("FileGallery.FileDropAreaText", "Drop files here or");
    public string ResizeTitle => translations.Translate("FileGallery.ResizeTitle", "Resize image");
    public string Images => translations.Translate("FileGallery.Images", "Pictures");
    public string Files => translations.Translate("FileGallery.Files", "Files");
    /// <summary>
    /// This Cancel has its own gallery key, apart from the grid's and the time picker's, so each
    /// can be translated differently.
    /// </summary>
    public string Cancel => translations.Translate("FileGallery.Cancel", "Cancel");
    /// <summary>
    /// The four size texts share the gallery prefix, so resize options are translated together with
    /// the gallery's texts.
    /// </summary>
    public string ResizeActualSize => translations.Translate("FileGallery.ResizeActualSize", "Actual size");
    public string ResizeLarge => translations.Translate("FileGallery.ResizeLarge", "Large");
    public string ResizeMedium => translations.Translate("FileGallery.ResizeMedium", "Medium");
    public string ResizeSmall => translations.Translate("FileGallery.ResizeSmall", "Small");
}
