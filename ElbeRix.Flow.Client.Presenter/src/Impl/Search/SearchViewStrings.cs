/*
 * Gives the search view its texts from the translations, each under a "SearchView." key with the
 * English text as fallback. Applications and ApplicationsOver5 fall back to the same word but have
 * their own keys, so a language can use a different word for more than five.
 */
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Search;

public sealed class SearchViewStrings(Translations translations) : ISearchViewStrings
{
    public string Application => translations.Translate("SearchView.Application", "application");
    public string Applications => translations.Translate("SearchView.Applications", "applications");
    public string ApplicationsOver5 => translations.Translate("SearchView.ApplicationsOver5", "applications");
    public string NoMatches => translations.Translate("SearchView.NoMatches", "No matches found");
    /// <summary>
    /// A format string whose {0} takes the number of results shown.
    /// </summary>
    public string OnlyFirstResultsShownFormatString => translations.Translate("SearchView.OnlyFirstResultsShownFormatString", "Only the first {0} results are shown");
    public string Reload => translations.Translate("SearchView.Reload", "Reload");
    public string Search => translations.Translate("SearchView.Search", "Search");
}
