/*
 * Drives the grid table and fullscreen list view models against Recorder-backed presenters and
 * checks which selection actions they start. NoLayout and Show give the grid just enough to
 * initialize. The list test builds one category and one row by hand, then asserts on the last two
 * recorded calls.
 */
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Controls.ListSelectionFullscreen;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection.List;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Flow.Client.Presenter.Version4Compatibility;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Tests;

public class SelectionRulesTests
{
    /// <summary>
    /// Returns a layout with no column widths and a null text measurer, which is enough for tests
    /// that look only at selection.
    /// </summary>
    private sealed class NoLayout : IGridLayoutFactory, ITextMeasurerProvider
    {
        public Task<GridTableLayout> CreateLayout(ITextMeasurer header, ITextMeasurer body, int width, IColumnSizeLookup lookup) =>
            Task.FromResult(new GridTableLayout([]));
        public ITextMeasurer GetTextMeasurer(TextMeasurerContext context, GridRowHeight rowHeight) => null!;
        public Task Setup() => Task.CompletedTask;
    }

    /// <summary>
    /// Only the first field of the Guid varies, so ids 1 and 2 differ and print distinctly in the
    /// recorded calls.
    /// </summary>
    private static GridRowId Id(int n) => new(new Guid(n, 0, 0, new byte[8]));

    /// <summary>
    /// The row's selected state is read through the lambda from the given flag. The row has no
    /// cells.
    /// </summary>
    private static GridTableRow Row(int id, bool selected) =>
        new(Id(id), () => selected, [], Actually.No<ColorCode>(), [], true, true);

    /// <summary>
    /// Re-initializes the grid with new rows and a SelectednessStatus. The assertions below show
    /// that the status, not the row flags, decides what the select-all toggle does.
    /// </summary>
    private static void Show(IGridTableView grid, SelectednessStatus status, params GridTableRow[] rows) =>
        grid.Initialize([], rows, Actually.No<GridSorting>(), new NoLayout(), GridSelectionMode.Checkmarks, false, false, false,
            "", "", "", "", false, "", "", "", false, false, status, new GridInstanceId(Guid.Empty), GridRowHeight.Medium,
            false, Guid.Empty, "");

    [Fact]
    public void GridSelectsAllUnlessEveryRowIsSelectedAndPassesRowSelectionOn()
    {
        var recorder = new Recorder();
        var grid = new GridTableViewModel(new GridTablePresenter(recorder), () => 500, _ => { }, new NoLayout(),
            new GridCalculatedSizeState(), null!);

        // Status Some, so the toggle is expected to start OnSelectAllRows.
        Show(grid, SelectednessStatus.Some, Row(1, true), Row(2, false));
        grid.ToggleSelectAll();
        // Row index 1 holds id 2 and row index 0 holds id 1. This setter is expected to give
        // OnSelectRow for id 2, and the next line OnDeselectRow for id 1.
        grid.Rows[1].IsSelected = true;
        grid.Rows[0].IsSelected = false;
        Show(grid, SelectednessStatus.All, Row(1, true), Row(2, true));
        grid.ToggleSelectAll();
        // Status None with the only row flagged selected still gives OnSelectAllRows, which shows
        // the status wins over the row flag.
        Show(grid, SelectednessStatus.None, Row(1, true));
        grid.ToggleSelectAll();

        // Filtering on "elect" keeps both select and deselect calls and drops the enrol and
        // OnInitialize lines.
        Assert.Equal(["OnSelectAllRows", $"OnSelectRow({Id(2)})", $"OnDeselectRow({Id(1)})", "OnDeselectAllRows", "OnSelectAllRows"],
            recorder.Calls.Where(c => c.Contains("elect")));
    }

    [Fact]
    public void ListRowsToggleByPositionAndCategoriesByNumber()
    {
        var recorder = new Recorder();
        var list = new ListSelectionListViewModel(new ListPresenter(recorder), _ => { }, null);
        // The row's ListSelectionPosition index is 4, while the row sits at index 1 of Items.
        var row = new ListSelectionListRow("Ann", "", Actually.No<ColorCode>(), false, true, Actually.No<string>(),
            Actually.No<Func<Task<Stream>>>(), false, new ListSelectionPosition(4));
        ((IListSelectionListView)list).Initialize("", [new(new ListSelectionListCategory("A", 7, false)), new(row)], null!,
            true, "", false, false, 1, false, false, 1);

        ((ListSelectionFullscreenRowViewModel)list.Items[1]).IsSelected = false;
        ((ListSelectionFullscreenCategoryViewModel)list.Items[0]).OnClick();

        // The row reports its position (4), not its index in Items, and the category reports its
        // number (7), not its index 0.
        Assert.Equal(["OnToggleSelected(ListSelectionPosition { Index = 4 })", "OnToggleCategory(7)"], recorder.Calls[^2..]);
    }
}
