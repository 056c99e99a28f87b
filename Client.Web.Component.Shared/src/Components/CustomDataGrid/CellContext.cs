namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    /// <summary>
    /// What a column's cell and edit templates get: the row's item.
    /// </summary>
    public class CellContext<T>(T item)
    {
        public T Item { get; } = item;
    }
}
