namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    /// <summary>
    /// One cell of the grid: the column and the row's item, with the class and style of the td the
    /// grid draws around an edited cell.
    /// </summary>
    public class Cell<T>
    {
        private readonly Column<T> _column;

        public Cell(MudDataGrid<T> dataGrid, Column<T> column, T item)
        {
            _column = column;
            Item = item;
            CellContext = new CellContext<T>(item);
        }

        public T Item { get; }

        public CellContext<T> CellContext { get; }

        public string ComputedClass => _column.CellClass;

        public string ComputedStyle => _column.Style;
    }
}
