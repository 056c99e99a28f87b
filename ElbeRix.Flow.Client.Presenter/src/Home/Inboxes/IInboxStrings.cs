/*
 * Texts of the inbox view: labels for the sort menu and its Default, Priority and date orders,
 * plus calendar, refresh, close, search and empty-list notice.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Home.Inboxes;

public interface IInboxStrings : IStrings
{
    string Calendar { get; }
    string Close { get; }
    string DateAscending { get; }
    string DateDescending { get; }
    string Default { get; }
    string NoTasksInfo { get; }
    string Priority { get; }
    string Refresh { get; }
    string SearchHint { get; }
    string SortBy { get; }
}
