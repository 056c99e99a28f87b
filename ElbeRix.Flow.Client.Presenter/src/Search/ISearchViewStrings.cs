/*
 * Texts of the search view, including a format string for when only the first results are shown.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Search;

public interface ISearchViewStrings : IStrings
{
    string Application { get; }
    string Applications { get; }
    string ApplicationsOver5 { get; }
    string NoMatches { get; }
    string OnlyFirstResultsShownFormatString { get; }
    string Reload { get; }
    string Search { get; }
}
