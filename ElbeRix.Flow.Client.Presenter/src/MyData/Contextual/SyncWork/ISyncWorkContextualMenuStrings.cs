/*
 * Texts for a sync work item's menu: copying to the clipboard, details, retry and skip.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;

public interface ISyncWorkContextualMenuStrings : IStrings
{
    string CopyToClipboardMessage { get; }
    string CopyToClipboardShort { get; }
    string Details { get; }
    string RetrySync { get; }
    string SkipItem { get; }
}
