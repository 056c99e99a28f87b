/*
 * Preview texts: a download label and a note for files that are not images.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

public interface IFilePreviewStrings : IStrings
{
    string DownloadFileText { get; }
    string FileNotImageText { get; }
}
