/*
 * Takes the translations but reads none and holds no texts.
 */
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class FilePickerStrings : IFilePickerStrings
{
    public FilePickerStrings(Translations translations) { }
}
