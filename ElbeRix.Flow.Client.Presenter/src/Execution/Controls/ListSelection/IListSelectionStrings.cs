/*
 * Texts of list selection for item totals, no data, no search results, OK, search and choose; list
 * presentation uses them too.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;

public interface IListSelectionStrings : IStrings
{
    string ListSelectionTotalItemsText { get; }
    string NoDataAvailableText { get; }
    string NoSearchResultsText { get; }
    string OK { get; }
    string Search { get; }
    string Choose { get; }
}
