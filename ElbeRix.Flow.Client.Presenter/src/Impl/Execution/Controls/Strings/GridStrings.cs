/*
 * Supplies the grid's button, search, paging and empty-grid texts, each looked up by Translate
 * under a "Grid." key on every read.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class GridStrings(Translations translations) : IGridStrings
{
    public string AddText => translations.Translate("Grid.AddText", "Add");
    /// <summary>
    /// This Cancel has a grid key of its own, so it can be translated apart from other controls'
    /// Cancel.
    /// </summary>
    public string Cancel => translations.Translate("Grid.Cancel", "Cancel");
    public string CreateText => translations.Translate("Grid.CreateText", "Create");
    public string DeleteRow => translations.Translate("Grid.DeleteRow", "Delete row");
    public string Search => translations.Translate("Grid.Search", "Search");
    public string RowsPerPage => translations.Translate("Grid.RowsPerPage", "Rows per page");
    public string NoRows => translations.Translate("Grid.NoRows", "No rows yet.");
}
