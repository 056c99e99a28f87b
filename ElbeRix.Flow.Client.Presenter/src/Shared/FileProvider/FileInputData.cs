using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

/// <summary>
/// A file the user picked or took, with the stream to read it from.
/// </summary>
public class FileInputData
{
    public string FileName { get; init; } = string.Empty;
    public string FileExtension { get; init; } = string.Empty;
    public IMaybe<Func<Task<Stream>>> FileDirectStream { get; set; } = Actually.No<Func<Task<Stream>>>();
}

/// <summary>
/// The size a picked picture is stored at.
/// </summary>
public enum FileSizeMode
{
    Small,
    Medium,
    Large,
    ActualSize
}
