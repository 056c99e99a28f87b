using Microsoft.AspNetCore.Components;
using MudBlazor.Utilities;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    /// <summary>
    /// One column of a MudDataGrid&lt;T&gt;. It renders nothing itself: on initialization it registers
    /// with the cascaded grid, which draws its header cell and, for every row, its cell through the
    /// templates. A CellTemplate renders the whole cell (its td); an EditTemplate is wrapped in the
    /// grid's own td when the column is edited in place.
    /// </summary>
    public class Column<T> : CustomMudComponentBase
    {
        [CascadingParameter]
        public MudDataGrid<T> DataGrid { get; set; } = default!;

        [Parameter] public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Header content; without it the header cell shows the title.
        /// </summary>
        [Parameter] public RenderFragment HeaderTemplate { get; set; }

        [Parameter] public RenderFragment<CellContext<T>> CellTemplate { get; set; }

        [Parameter] public RenderFragment<CellContext<T>> EditTemplate { get; set; }

        [Parameter] public bool IsEditable { get; set; }

        [Parameter] public bool Hidden { get; set; }

        [Parameter] public bool StickyLeft { get; set; }

        [Parameter] public bool StickyRight { get; set; }

        public string ComputedTitle => Title;

        /// <summary>
        /// The class of the column's header cell and of its cells edited in place.
        /// </summary>
        internal string CellClass =>
            new CssBuilder("mud-table-cell")
                .AddClass("sticky-left", StickyLeft)
                .AddClass("sticky-right", StickyRight)
                .AddClass(Class)
                .Build();

        /// <summary>
        /// The header cell that draws this column, set when it renders; the resize service measures
        /// through it.
        /// </summary>
        internal HeaderCell<T> HeaderCell { get; set; }

        /// <summary>
        /// The width in pixels a column resize has set; null until the column is resized.
        /// </summary>
        internal double? Width { get; set; }

        protected override void OnInitialized()
        {
            DataGrid?.AddColumn(this);
        }
    }
}
