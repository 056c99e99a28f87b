using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

/// <summary>
/// Lets the user pick files or a picture from the device.
/// </summary>
public interface IFilePicker
{
}

/// <summary>
/// Makes pictures smaller before they are kept.
/// </summary>
public interface IFileResizer
{
    bool IsResizable(FileInputData file);
    Task<FileInputData> ResizeFile(FileInputData file, FileSizeMode sizeMode);
}

/// <summary>
/// Shows a file to the user.
/// </summary>
public interface IFilePreviewHandler
{
    Task PreviewFile(Stream stream, string name, string extension);
}

/// <summary>
/// Reads and removes the files that controls keep on the device.
/// </summary>
public interface IFileProviderService
{
    FileGalleryFileType GetFileType(string extension);
}
