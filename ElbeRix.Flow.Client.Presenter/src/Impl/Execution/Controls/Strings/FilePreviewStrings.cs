/*
 * Supplies the file preview's download and not-an-image texts, each looked up by Translate under a
 * "FilePreview." key on every read.
 */
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class FilePreviewStrings(Translations translations) : IFilePreviewStrings
{
    public string DownloadFileText => translations.Translate("FilePreview.DownloadFileText", "Download file");
    public string FileNotImageText => translations.Translate("FilePreview.FileNotImageText", "This file is not an image and cannot be shown here.");
}
