namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;

/// <summary>
/// The kind of a gallery file opened for annotation.
/// </summary>
public enum FileExtensionType
{
    Image,
    Jpg
}
