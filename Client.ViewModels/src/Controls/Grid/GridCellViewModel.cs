/*
 * Reads the text and color of one cell in a table row; an index of -1 gives empty text and the
 * row's own color.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls.Grid;

public readonly struct GridCellViewModel(GridTableRow row, int value)
{
    public string Text => value != -1 ? row.Value(value) : string.Empty;

    public IMaybe<ColorCode> CellColor
    {
        get
        {
            if (value == -1)
                return row.Color();

            var colorCode = row.ColorOfCell(value);
            // A cell without its own color takes the row color.
            return colorCode.IsSome() ? colorCode : row.Color();
        }
    }
}
