namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;

/// <summary>
/// What a file gallery tells about one of its files.
/// </summary>
public interface IFileGalleryFileQuerist
{
    Task<Stream> OpenFile();
}

/// <summary>
/// Changes one file of a file gallery.
/// </summary>
public interface IFileGalleryFileMutator
{
    /// <summary>
    /// Keeps the content in the place of the file's.
    /// </summary>
    Task SaveFile(Func<Task<Stream>> content);
}
