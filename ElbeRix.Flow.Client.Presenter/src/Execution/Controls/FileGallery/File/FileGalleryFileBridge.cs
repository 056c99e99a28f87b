namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;

/// <summary>
/// What a file gallery tells about one of its files.
/// </summary>
public interface IFileGalleryFileQuerist;

/// <summary>
/// Changes one file of a file gallery.
/// </summary>
public interface IFileGalleryFileMutator;
