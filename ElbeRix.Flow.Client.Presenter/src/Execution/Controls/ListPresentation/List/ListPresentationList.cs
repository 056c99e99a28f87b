/*
 * Presenter of a whole list presentation, which reports a clicked row by its position, and its
 * view.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.List;

public interface IListPresentationListPresenter : IControlPresenter, IViewPresenter<IListPresentationListView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<ListPresentationPosition> OnRowClick { get; }
}

public interface IListPresentationListView
{
    /// <summary>
    /// Category headings and rows come in one sequence as Either values; the view uses the list
    /// selection's strings.
    /// </summary>
    void Initialize(string prompt, IEnumerable<Either<ListPresentationListCategory, ListPresentationListRow>> list, bool hasRowStyles, int totalAmountOfDataRows, IListSelectionStrings strings, bool containsImages);
}
