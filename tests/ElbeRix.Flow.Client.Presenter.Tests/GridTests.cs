/*
 * Checks the grid control on the Inspection app's second step. It edits a row in its detail view,
 * toggles select all, deletes selected rows, adds a row through the detail view and cancels
 * another. It then checks that the grid's rows come back the same after moving forward and back.
 * Add finds the new row's detail presenter by comparing the composition's GridRows keys before and
 * after AddRow.
 */
using Client.Core.Tests;
using Client.ViewModels.Controls;
using Client.ViewModels.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Version4Compatibility;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

[Collection(nameof(LocalServer))]
public sealed class GridTests
{
    public GridTests(LocalServer server) => server.PointClientHere();

    [Fact]
    public async Task TheGridsEditedAddedAndDeletedRowsComeBackFromTheEngineAndSelectAllSelectsTheRowsShown()
    {
        var (composition, screen) = await ExecutionTests.Open(ExecutionTests.Inspection);
        screen.Control<TextInputViewModel>().Value = "Ann";
        await screen.Next();
        var grid = screen.Control<GridTableViewModel>();
        await screen.Until(() => grid.Rows is not null);
        Assert.Equal(["Selection", "area", "note"], grid.Header.Cells.Select(cell => cell.Text));

        // Detail view models are set up for the window passed here (10 rows from index 0) before
        // the first row's note column is edited.
        await grid.SetupDetailViewModels(10, 0);
        await screen.Until(() => grid.AreDetailViewModelsReady(10, 0));
        ((GridTextCellViewModel)Detail(grid, 0).ColumnViewModels![1]).TextValue = "Spotless";

        // Select all selects every row and enables delete. Clearing one row drops the status to
        // Some, and toggling again from Some selects all rather than none.
        grid.ToggleSelectAll();
        await screen.Until(() => grid.SelectedStatus == SelectednessStatus.All && grid.DeleteEnabled);
        grid.Rows[0].IsSelected = false;
        await screen.Until(() => grid.SelectedStatus == SelectednessStatus.Some);
        grid.ToggleSelectAll();
        await screen.Until(() => grid.SelectedStatus == SelectednessStatus.All && grid.Rows[0].IsSelected);
        grid.Rows[0].IsSelected = false;
        await screen.Until(() => grid.SelectedStatus == SelectednessStatus.Some);
        // Deleting with the first row unselected leaves only that row, still holding its edited
        // note, with nothing selected and delete disabled.
        grid.DeleteRows();
        await screen.Until(() => grid.Rows.Count == 1);
        Assert.Equal((SelectednessStatus.None, false, "Spotless"), (grid.SelectedStatus, grid.DeleteEnabled, grid.Rows[0].Cells[2].Text));

        // The new row's value list is set to its third item and its note is filled in; Refresh
        // then makes the grid show it as the second row.
        var added = await Add(composition, screen, grid);
        ((GridValueListCellViewModel)added.ColumnViewModels![0]).SelectedItem = ((GridValueListCellViewModel)added.ColumnViewModels[0]).Items[2];
        ((GridTextCellViewModel)added.ColumnViewModels[1]).TextValue = "Flour on the shelf";
        grid.Refresh();
        await screen.Until(() => grid.Rows.Count == 2 && grid.Rows[1].Cells[2].Text == "Flour on the shelf");
        // Deleting a new row from its detail view closes the view and leaves the grid at two rows.
        var cancelled = await Add(composition, screen, grid);
        var closed = false;
        cancelled.OnCloseView += (_, _) => closed = true;
        cancelled.DeleteRow();
        await screen.Until(() => closed && grid.Rows.Count == 2);

        // Moving forward and back reloads the grid. Its rows show area and note once the selection
        // column is skipped.
        await screen.Next();
        await screen.Back();
        var back = screen.Control<GridTableViewModel>();
        await screen.Until(() => back.Rows is not null);
        Assert.Equal([["Kitchen", "Spotless"], ["Shop", "Flour on the shelf"]], back.Rows.Select(row => row.Cells.Skip(1).Select(cell => cell.Text)));
    }

    /// <summary>
    /// Looks up the detail view model by the row's id and fails the test if there is none.
    /// </summary>
    private static GridDetailViewModel Detail(GridTableViewModel grid, int row) =>
        grid.GetDetailViewModel(grid.Rows[row].RowId).Otherwise(() => throw new InvalidOperationException("No detail."));

    /// <summary>
    /// Adds a row and opens it in the row view, as the execution page does.
    /// </summary>
    private static async Task<GridDetailViewModel> Add(Composition composition, ExecutionScreen screen, GridTableViewModel grid)
    {
        // Takes a snapshot of the open row keys, so that exactly one new key can be picked out
        // after adding.
        var opened = composition.GridRows.Keys.ToList();
        grid.AddRow();
        await screen.Until(() => composition.GridRows.Count > opened.Count);
        var row = composition.GridRows.Keys.Except(opened).Single();
        var detail = new GridDetailViewModel(row, composition.GridRows[row]);
        // The detail presenter initialises asynchronously and must report the row as new.
        await screen.Until(() => detail.IsInitialized);
        Assert.True(detail.IsNew);
        return detail;
    }
}
