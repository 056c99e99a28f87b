using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

public sealed class SyncWorkContextualMenuStrings(Translations translations) : ISyncWorkContextualMenuStrings
{
    public string CopyToClipboardMessage => translations.Translate("SyncWorkContextualMenu.CopyToClipboardMessage", "Copied to clipboard");
    public string CopyToClipboardShort => translations.Translate("SyncWorkContextualMenu.CopyToClipboardShort", "Copy");
    public string Details => translations.Translate("SyncWorkContextualMenu.Details", "Details");
    public string RetrySync => translations.Translate("SyncWorkContextualMenu.RetrySync", "Retry sync");
    public string SkipItem => translations.Translate("SyncWorkContextualMenu.SkipItem", "Skip item");
}
