/*
 * Presenter of a list selection's full list, which takes category toggles by number, item toggles
 * by position and filter changes, and its view.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;

public interface IListSelectionListPresenter : IControlPresenter, IViewPresenter<IListSelectionListView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<int> OnToggleCategory { get; }
    /// <summary>
    /// The position is the one each ListSelectionListRow carries, so a toggle can name its row.
    /// </summary>
    PresenterAction<ListSelectionPosition> OnToggleSelected { get; }
    PresenterAction<string> OnChangeFilter { get; }
}

public interface IListSelectionListView
{
    void Initialize(string title, IEnumerable<Either<ListSelectionListCategory, ListSelectionListRow>> list, IListSelectionStrings strings, bool allowMulti, string searchFilter, bool makeItemStyleSpace, bool canUseCameraScanner, int totalAmount, bool takeFocus, bool containsImages, int currentVisibleAmountOfRows);
    void Close();
    /// <summary>
    /// Changes one row's selection in place, finding the row by its position.
    /// </summary>
    void UpdateItemSelectedness(ListSelectionPosition position, bool selected);
    /// <summary>
    /// Replaces the whole shown list, together with the filter and the number of visible rows.
    /// </summary>
    void UpdateList(IEnumerable<Either<ListSelectionListCategory, ListSelectionListRow>> list, string searchFilter, int currentVisibleAmountOfRows);
    /// <summary>
    /// Replaces only part of the shown list; for example, with Index 3 and OldCount 2, the items at
    /// 3 and 4 give way to those passed.
    /// </summary>
    void UpdateList(IEnumerable<Either<ListSelectionListCategory, ListSelectionListRow>> list, UpdateRange rangeToReplace);
}
