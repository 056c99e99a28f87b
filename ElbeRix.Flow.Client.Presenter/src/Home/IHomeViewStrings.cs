/*
 * Texts of the home view, from section titles and app counts to status labels, inbox load failure,
 * reload and the search hint.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Home;

public interface IHomeViewStrings : IStrings
{
    string Application { get; }
    string ApplicationPackages { get; }
    string ApplicationSavedErrors { get; }
    string Applications { get; }
    string ApplicationsOver5 { get; }
    string Favorites { get; }
    string InboxFailLoad { get; }
    string MyData { get; }
    string NbrOfInboxItemsMaxCount { get; }
    string Paused { get; }
    string Reload { get; }
    string SearchHint { get; }
}
