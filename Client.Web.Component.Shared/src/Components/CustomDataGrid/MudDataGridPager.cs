/*
 * Renders the pager toolbar for a cascaded MudDataGrid<T>, with first, previous, next and last
 * buttons, an optional rows-per-page select and an info caption. On every render it reads the
 * paging state (CurrentPage, RowsPerPage and the filtered item count) directly from the grid. It
 * changes that state only through SetRowsPerPageAsync and NavigateTo, and raises PagerChanged
 * afterwards. During initialization it subscribes to the grid's PagerStateHasChangedEvent so the
 * grid can make the pager re-render, and Dispose removes that handler. The render tree is built by
 * hand with fixed sequence numbers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Utilities;
using ElbeRix.Flow.Client.Presenter.Values;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    public class MudDataGridPager<T> : CustomMudComponentBase, IDisposable
    {
        /// <summary>
        /// SVG path markup, passed as the Icon parameter of the four navigation buttons.
        /// </summary>
        private const string FirstPageIcon = "<path d=\"M18.41 16.59L13.82 12l4.59-4.59L17 6l-6 6 6 6zM6 6h2v12H6z\"/><path d=\"M24 24H0V0h24v24z\" fill=\"none\"/>";
        private const string PreviousPageIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.41 7.41L14 6l-6 6 6 6 1.41-1.41L10.83 12z\"/>";
        private const string NextPageIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M10 6L8.59 7.41 13.17 12l-4.58 4.59L10 18l6-6z\"/>";
        private const string LastPageIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M5.59 7.41L10.18 12l-4.59 4.59L7 18l6-6-6-6zM16 6h2v12h-2z\"/>";

        /// <summary>
        /// Supplied by the enclosing grid. The members below guard against it being null, and with
        /// no grid both disabled flags evaluate to false.
        /// </summary>
        [CascadingParameter]
        public MudDataGrid<T> DataGrid { get; set; } = default!;

        /// <summary>
        /// if true the 'rows per page' setting is hidden.
        /// </summary>
        [Parameter]
        public bool DisableRowsPerPage { get; set; }

        /// <summary>
        /// These are the choices shown in the rows-per-page select. The first entry also becomes
        /// the initial page size when the grid holds none, so the array must not be empty, because
        /// First() throws on an empty sequence.
        /// </summary>
        [Parameter]
        public int[] PageSizeOptions { get; set; } = NumberOfDataGridRows.NumberOfRows;

        /// <summary>
        /// The format for how the pager controls should display their info text. {first_item}, {last_item}, and {all_items} will be replaced accordingly.
        /// </summary>
        [Parameter]
        public string InfoFormat { get; set; } = "{first_item}-{last_item} of {all_items}";

        /// <summary>
        /// Whatever text needed to be displayed as the Rows Per Page Label
        /// </summary>
        [Parameter]
        public string RowsPerPageString { get; set; } = "Rows per page:";

        [Parameter]
        public EventCallback PagerChanged { get; set; }

        /// <summary>
        /// Fills InfoFormat using the zero-based CurrentPage. For example, page 2 with 10 rows per
        /// page and 25 filtered items gives first 2*10+1 = 21 and last min(30, 25) = 25, so the
        /// default format shows "21-25 of 25". Capping last_item at the filtered count keeps the
        /// final page from overshooting.
        /// </summary>
        private string Info
        {
            get
            {
                if (DataGrid != null)
                {
                    return InfoFormat.Replace("{first_item}", $"{DataGrid.CurrentPage * DataGrid.RowsPerPage + 1}")
                    .Replace("{last_item}", $"{Math.Min((DataGrid.CurrentPage + 1) * DataGrid.RowsPerPage, DataGrid.GetFilteredItemsCount())}")
                    .Replace("{all_items}", $"{DataGrid.GetFilteredItemsCount()}");
                }
                return "DataGrid == null";
            }
        }

        private bool BackButtonsDisabled => DataGrid?.CurrentPage == 0;
        /// <summary>
        /// Next and Last turn off once the current page reaches the end. With 10 rows and 25 items,
        /// page 1 gives 20 &gt;= 25, which is false so the buttons stay enabled; page 2 gives 30
        /// &gt;= 25, which is true.
        /// </summary>
        private bool ForwardButtonsDisabled =>
            DataGrid != null &&
            ((DataGrid.CurrentPage + 1) * DataGrid.RowsPerPage >= DataGrid.GetFilteredItemsCount());

        protected string Classname =>
        new CssBuilder("mud-table-pagination-toolbar")
            .AddClass(Class)
            .Build();


        /// <summary>
        /// Receives the select's string value. The grid is updated only when the value parses as an
        /// int, but PagerChanged is raised in every case.
        /// </summary>
        private async Task SetRowsPerPageAsync(string size)
        {
            if (DataGrid != null && int.TryParse(size, out var iSize))
            {
                await DataGrid.SetRowsPerPageAsync(iSize);
            }

            await PagerChanged.InvokeAsync(this);
        }

        /// <summary>
        /// Page changes go through the grid's NavigateTo, and PagerChanged is raised only when a
        /// grid is present.
        /// </summary>
        private async Task NavigateToPage(Page page)
        {
            if (DataGrid != null)
            {
                DataGrid.NavigateTo(page);
                await PagerChanged.InvokeAsync(this);
            }
        }

        protected override async Task OnInitializedAsync()
        {
            if (DataGrid != null)
            {
                // Lets the grid trigger a re-render of this pager when its paging state changes.
                // Dispose removes the same handler.
                DataGrid.PagerStateHasChangedEvent += StateHasChanged;
                // Keeps a page size the grid already holds, and otherwise falls back to the first
                // entry of PageSizeOptions.
                var rows = DataGrid._rowsPerPage ?? PageSizeOptions.First();
                await DataGrid.SetRowsPerPageAsync(rows);

            }
        }

        public void Dispose()
        {
            if (DataGrid != null)
            {
                // Unsubscribing stops the grid's event from holding and calling this component
                // after disposal.
                DataGrid.PagerStateHasChangedEvent -= StateHasChanged;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudToolBar>(0);
            builder.AddMultipleAttributes(1, UserAttributes);
            builder.AddComponentParameter(2, "Class", Classname);
            builder.AddComponentParameter(3, "Style", Style);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildToolBarContent);
            builder.CloseComponent();
        }

        private void BuildToolBarContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "mud-table-pagination-actions");
            // Each button uses sequence numbers from its start through start+4. Starting at 7, 13,
            // 19 and 25 keeps those ranges apart and below 30, so adding parameters in
            // AddNavigationButton would need wider gaps.
            AddNavigationButton(builder, 7, FirstPageIcon, BackButtonsDisabled, Page.First);
            AddNavigationButton(builder, 13, PreviousPageIcon, BackButtonsDisabled, Page.Previous);
            AddNavigationButton(builder, 19, NextPageIcon, ForwardButtonsDisabled, Page.Next);
            AddNavigationButton(builder, 25, LastPageIcon, ForwardButtonsDisabled, Page.Last);
            builder.CloseElement();
            builder.AddMarkupContent(30, "<div class=\"mud-table-pagination-spacer\"></div>");

            if (!DisableRowsPerPage)
            {
                builder.OpenComponent<MudText>(31);
                builder.AddComponentParameter(32, "Typo", Typo.body2);
                builder.AddComponentParameter(33, "Class", "mud-table-pagination-caption");
                builder.AddAttribute(34, "ChildContent", (RenderFragment)(captionBuilder => captionBuilder.AddContent(35, RowsPerPageString)));
                builder.CloseComponent();

                // Value is the grid's RowsPerPage as text, and it matches an item only if that
                // number is among the option strings built in BuildPageSizeItems.
                builder.OpenComponent<MudSelect<string>>(37);
                builder.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, SetRowsPerPageAsync));
                builder.AddComponentParameter(39, "Value", DataGrid?.RowsPerPage.ToString());
                builder.AddComponentParameter(40, "Class", "mud-table-pagination-select");
                builder.AddComponentParameter(41, "Typo", Typo.body2);
                builder.AddComponentParameter(42, "Underline", false);
                builder.AddComponentParameter(43, "Dense", true);
                builder.AddAttribute(44, "ChildContent", (RenderFragment)BuildPageSizeItems);
                builder.CloseComponent();
            }

            builder.OpenComponent<MudText>(49);
            builder.AddComponentParameter(50, "Typo", Typo.body2);
            builder.AddComponentParameter(51, "Class", "mud-table-pagination-caption");
            builder.AddAttribute(52, "ChildContent", (RenderFragment)(infoBuilder => infoBuilder.AddContent(53, Info)));
            builder.CloseComponent();
        }

        private void AddNavigationButton(RenderTreeBuilder builder, int sequence, string icon, bool disabled, Page page)
        {
            builder.OpenComponent<MudIconButton>(sequence);
            builder.AddComponentParameter(sequence + 1, "Class", "mud-flip-x-rtl");
            builder.AddComponentParameter(sequence + 2, "Icon", icon);
            builder.AddComponentParameter(sequence + 3, "Disabled", disabled);
            builder.AddComponentParameter(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToPage(page)));
            builder.CloseComponent();
        }

        private void BuildPageSizeItems(RenderTreeBuilder builder)
        {
            // Produces one item per option. Reusing sequence 45 inside the loop follows the Blazor
            // pattern for repeated content from a single source position.
            foreach (var pageSize in PageSizeOptions)
            {
                builder.OpenComponent<MudSelectItem<string>>(45);
                builder.AddComponentParameter(46, "Value", pageSize.ToString());
                builder.AddAttribute(47, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(48, pageSize.ToString().ToUpper())));
                builder.CloseComponent();
            }
        }
    }
}
