namespace ElbeRix.Flow.Client.Presenter.Values;

/// <summary>
/// The numbers of rows per page a table can show, that the settings offer and a table's pager lets
/// the user pick from; the default setting is one of them.
/// </summary>
public static class NumberOfDataGridRows
{
    public static readonly int[] NumberOfRows = [10, 25, 50, 100];
}
