/*
 * Renders a column's header cell and, when the grid allows resizing, a handle that passes the
 * pointer's x position to the grid to start a resize. Each parameter set records this cell on its
 * column, so the resize service can measure the rendered th through the captured element
 * reference.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Utilities;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    /// <summary>
    /// The header cell (th) of one column: its header template or title, and, when the grid's
    /// columns can be resized, a handle that starts a resize by pointer. A hidden column has none.
    /// </summary>
    public class HeaderCell<T> : ComponentBase
    {
        [CascadingParameter]
        public MudDataGrid<T> DataGrid { get; set; } = default!;

        [Parameter]
        public Column<T> Column { get; set; } = default!;

        private ElementReference _element;

        /// <summary>
        /// The width entry appears only once a resize has set Column.Width; invariant culture keeps
        /// a decimal point, so 120.5 becomes "120.5px" in any locale.
        /// </summary>
        private string Stylename =>
            new StyleBuilder()
                .AddStyle(Column.Style)
                .AddStyle("width", string.Create(CultureInfo.InvariantCulture, $"{Column.Width}px"), Column.Width is not null)
                .Build();

        protected override void OnParametersSet()
        {
            // Runs before each render, so the column's HeaderCell is this instance by the time the
            // resize service reads it.
            Column.HeaderCell = this;
        }

        /// <summary>
        /// Needs the element reference captured by a render of a visible column.
        /// </summary>
        internal async Task<double> GetCurrentWidthAsync() => (await _element.MudGetBoundingClientRectAsync()).Width;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (Column.Hidden)
            {
                return;
            }

            builder.OpenElement(0, "th");
            builder.AddAttribute(1, "scope", "col");
            builder.AddAttribute(2, "class", Column.CellClass);
            builder.AddAttribute(3, "style", Stylename);
            builder.AddElementReferenceCapture(4, element => _element = element);
            // Distinct sequence numbers 5 and 6 let the renderer tell the two branches apart.
            if (Column.HeaderTemplate is not null)
            {
                builder.AddContent(5, Column.HeaderTemplate);
            }
            else
            {
                builder.AddContent(6, Column.ComputedTitle);
            }

            if (DataGrid is not null && DataGrid.ColumnResizeMode != ResizeMode.None)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "mud-resizer");
                builder.AddAttribute(9, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, args => DataGrid.StartResizeColumn(this, args.ClientX)));
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
