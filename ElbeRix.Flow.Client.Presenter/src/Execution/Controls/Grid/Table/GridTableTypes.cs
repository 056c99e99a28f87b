using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;

public enum GridSelectionMode
{
    None,
    Checkmarks,
    Radiobuttons
}

public enum ColumnTextMode
{
    None,
    Extended
}

public enum ColumnSizeMode
{
    Small,
    Medium,
    Large
}

public record GridSorting(int ColumnIndex, bool Descending);

/// <summary>
/// The widths of a grid's columns, in pixels.
/// </summary>
public record GridTableLayout(int[] ColumnWidths);

/// <summary>
/// The smallest width of a column of each size.
/// </summary>
public interface IColumnSizeLookup
{
    int SizeFor(ColumnSizeMode size);
}

/// <summary>
/// Lays a grid's columns out in the width available, measuring header and body texts.
/// </summary>
public interface IGridLayoutFactory
{
    Task<GridTableLayout> CreateLayout(ITextMeasurer headerMeasurer, ITextMeasurer bodyMeasurer, int width, IColumnSizeLookup columnSizeLookup);
}

public class GridTableColumn(string title, GridColumnType columnType, TextAlignment textAlignment, ColumnTextMode textMode)
{
    public string Title() => title;
    public GridColumnType ColumnType() => columnType;
    public TextAlignment TextAlignment() => textAlignment;
    public ColumnTextMode TextMode() => textMode;
}

/// <summary>
/// One row of a grid: its cell texts, its colour and each cell's own colour. Whether it is selected is
/// read when asked, so a row shown keeps up with its selection.
/// </summary>
public class GridTableRow(
    GridRowId rowId,
    Func<bool> isSelected,
    IReadOnlyList<string> values,
    IMaybe<ColorCode> color,
    IReadOnlyList<IMaybe<ColorCode>> cellColors,
    bool isDeletable,
    bool isEditable)
{
    public GridRowId RowId { get; } = rowId;
    public bool IsSelected() => isSelected();
    public int NumberOfColumns() => values.Count;
    public string Value(int column) => values[column];
    public IMaybe<ColorCode> Color() => color;
    public IMaybe<ColorCode> ColorOfCell(int column) => cellColors[column];
    public bool IsDeletable() => isDeletable;
    public bool IsEditable() => isEditable;
}
