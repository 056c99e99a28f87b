/*
 * Texts a grid shows for adding, cancelling, creating, deleting rows, searching, rows per page and
 * a grid without rows.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;

public interface IGridStrings : IStrings
{
    string AddText { get; }
    string Cancel { get; }
    string CreateText { get; }
    string DeleteRow { get; }
    string Search { get; }
    string RowsPerPage { get; }
    string NoRows { get; }
}
