using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

/// <summary>
/// Lets the user pick files or a picture from the device.
/// </summary>
public interface IFilePicker
{
    Task<IMaybe<FileInputData>> SelectFile(IEnumerable<string> allowedSuffixes);
    Task<IMaybe<List<FileInputData>>> SelectFiles(IEnumerable<string> allowedSuffixes);
    Task<IMaybe<FileInputData>> SelectImage();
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
    bool DeleteFile(string path);
    IMaybe<string> GetFileExtension(string path);
    IMaybe<string> GetFileName(string path);
    IMaybe<long> GetFileSize(string path);
    IMaybe<Task<Stream>> GetFileStream(string path);
    FileGalleryFileType GetFileType(string extension);
}
