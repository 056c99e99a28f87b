/*
 * Holds the data for one grid column header. The width is read through a supplied function, and
 * clicks are forwarded to a supplied action.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls.Grid;

public class GridHeaderCellViewModel(string text, Func<int> getWidth, bool isSorted, bool sortDescending, Action clickAction,
    bool isEditable, GridColumnType columnType, TextAlignment textAlignment, ColumnTextMode textMode)
{
    private readonly Func<int> _getWidth = getWidth;
    private readonly Action _clickAction = clickAction;

    public void Click() => _clickAction();

    public string Text { get; } = text;

    /// <summary>
    /// Evaluated on every read, so the width can change without any property change notification.
    /// </summary>
    public int Width => _getWidth();

    public bool IsSorted { get; } = isSorted;

    public bool SortDescending { get; } = sortDescending;

    public bool IsEditable { get; } = isEditable;

    public GridColumnType ColumnType { get; } = columnType;

    public TextAlignment TextAlignment { get; } = textAlignment;

    public ColumnTextMode TextMode { get; } = textMode;

    /// <summary>
    /// Mark and selection columns are never sortable; every other column type is.
    /// </summary>
    public bool IsSortable =>
        ColumnType is not (GridColumnType.Mark or GridColumnType.Selection);
}
