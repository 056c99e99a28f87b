using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;

namespace Client.ViewModels.Controls.Grid;

/// <summary>
/// Utility type for helping to process the grid view size on various
/// sizes if the view.
/// </summary>
public static class GridSpacingHelper
{
    /// <summary>
    /// Gets the amount of horizontal padding to apply on
    /// the sides of a row for the given row height mode.
    /// </summary>
    /// <param name="rowHeightMode">How high the row actuals are, scalar.</param>
    /// <returns>Padding to apply on the left and right edges of the row.</returns>
    public static int SidePadding(GridRowHeight rowHeightMode) =>
        rowHeightMode switch
        {
            GridRowHeight.Maximum => 12,
            GridRowHeight.Mobile => 12,
            GridRowHeight.Medium => 6,
            _ => 0,
        };

    /// <summary>
    /// Gets the amount of vertical spacing to apply between
    /// rows as a ratio of the standard row height.
    /// </summary>
    /// <param name="rowHeightMode">How high the row actuals are, scalar.</param>
    /// <returns>Padding to subtract on the top and bottom edges of the row.</returns>
    public static int HeightPadding(GridRowHeight rowHeightMode) =>
        rowHeightMode switch
        {
            GridRowHeight.Maximum => 12,
            GridRowHeight.Mobile => 6,
            GridRowHeight.Medium => 3,
            _ => 0,
        };
}
