/*
 * Supplies the list selection's total label, its empty messages and its OK, search and choose
 * labels, each looked up by Translate under a "ListSelection." key.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class ListSelectionStrings(Translations translations) : IListSelectionStrings
{
    public string ListSelectionTotalItemsText => translations.Translate("ListSelection.ListSelectionTotalItemsText", "Total");
    public string NoDataAvailableText => translations.Translate("ListSelection.NoDataAvailableText", "No data available");
    /// <summary>
    /// No results and no data are separate keys, so an empty search can read differently from an
    /// empty list.
    /// </summary>
    public string NoSearchResultsText => translations.Translate("ListSelection.NoSearchResultsText", "No results found");
    public string OK => translations.Translate("ListSelection.OK", "OK");
    public string Search => translations.Translate("ListSelection.Search", "Search");
    public string Choose => translations.Translate("ListSelection.Choose", "Choose");
}
