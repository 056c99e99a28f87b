using Microsoft.AspNetCore.Components.Web;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    /// <summary>
    /// A click on a cell edited in place: the mouse event, the row's item and the column's index
    /// among the grid's rendered columns (hidden ones included).
    /// </summary>
    public class DataGridCellClickedEventArgs<T>(MouseEventArgs mouseEventArgs, T item, int columnIndex)
    {
        public MouseEventArgs MouseEventArgs { get; } = mouseEventArgs;

        public T Item { get; } = item;

        public int ColumnIndex { get; } = columnIndex;
    }
}
