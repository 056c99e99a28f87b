/*
 * Gives the inbox view its texts: labels for sorting, search, refresh, close and the calendar, and
 * the message for an empty inbox. Each read translates again by an "Inbox." key, with the English
 * text passed beside it.
 */
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

public sealed class InboxStrings(Translations translations) : IInboxStrings
{
    public string Calendar => translations.Translate("Inbox.Calendar", "Calendar");
    public string Close => translations.Translate("Inbox.Close", "Close");
    /// <summary>
    /// Ascending and descending refer to the task date, so ascending reads as oldest first.
    /// </summary>
    public string DateAscending => translations.Translate("Inbox.DateAscending", "Oldest first");
    public string DateDescending => translations.Translate("Inbox.DateDescending", "Newest first");
    public string Default => translations.Translate("Inbox.Default", "Default");
    public string NoTasksInfo => translations.Translate("Inbox.NoTasksInfo", "There are no tasks.");
    public string Priority => translations.Translate("Inbox.Priority", "Priority");
    public string Refresh => translations.Translate("Inbox.Refresh", "Refresh");
    public string SearchHint => translations.Translate("Inbox.SearchHint", "Search tasks");
    public string SortBy => translations.Translate("Inbox.SortBy", "Sort by");
}
