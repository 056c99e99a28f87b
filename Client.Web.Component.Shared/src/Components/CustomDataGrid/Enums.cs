/*
 * Enumerations used by the custom data grid for edit mode, sort direction, resize mode and page
 * navigation targets. The Description attributes give lowercase text for the sort and resize
 * values.
 */
using System.ComponentModel;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    public enum DataGridEditMode
    {
        Cell,
        Form
    }
    public enum SortDirection
    {
        [Description("none")]
        None,
        [Description("ascending")]
        Ascending,
        [Description("descending")]
        Descending
    }

    public enum ResizeMode
    {
        [Description("none")]
        None,
        [Description("column")]
        Column,
        [Description("container")]
        Container
    }

    public enum Page
    {
        First,
        Previous,
        Next,
        Last
    }
}
