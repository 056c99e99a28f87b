namespace Client.ViewModels.Misc;

/// <summary>
/// Stores rows-per-page counts keyed by Guid, and can clear them all.
/// </summary>
public interface IGridRowProvider
{
    int GetRowsPerPage(Guid id);
    void PutRowsPerPage(Guid id, int rowsPerPage);
    void ClearRowsPerPage();
}
