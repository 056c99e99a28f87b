/*
 * Holds the header cells and records whether the row starts with a mark or selection column.
 */
using System.Collections.Generic;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls.Grid;

public class GridHeaderRowViewModel
{
    public GridHeaderRowViewModel(IReadOnlyList<GridHeaderCellViewModel> cells)
    {
        Cells = cells;
        // An empty cell list leaves HasSelection false.
        if (cells.FirstOrNone().TryGetValue(out var firstCell))
        {
            HasSelection = firstCell.ColumnType is GridColumnType.Mark or GridColumnType.Selection;
        }
    }

    public bool HasSelection { get; }

    public IReadOnlyList<GridHeaderCellViewModel> Cells { get; }
}
