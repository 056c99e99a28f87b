/*
 * Renders a list of items as an HTML table with column headers, optional paging, per-row CSS, cell
 * editing and keyboard shortcuts. AddColumn collects columns into RenderedColumns, and the Columns
 * fragment is rendered in its own cascading value ahead of the table so columns can reach the grid
 * before the header and body loops read that list. Paging state lives in _currentPage and
 * _rowsPerPage: the CurrentPage setter, NavigateTo and SetRowsPerPageAsync update it and raise
 * PageStateChanged, and CurrentPageItems slices Items only when PagerContent is supplied. After
 * the first render the grid subscribes Ctrl+Alt+F/B/N through the key interceptor under its
 * generated element id, and Dispose unsubscribes that same id. Column resizing goes to a lazily
 * created resize service, and GetActualHeight measures the rendered container through JS interop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Services;
using MudBlazor.Utilities;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    using ElbeRix.Framework.Util;

    public class MudDataGrid<T> : CustomMudComponentBase, IDisposable
    {
        /// <summary>
        /// "grid_" plus the first eight characters of a new Guid, fixed for the life of the
        /// instance. It serves as the outer div's DOM id, the key interceptor subscription key and
        /// the argument to the gridHasHorizontalScrollBar JS call, so all three must keep using
        /// this one value.
        /// </summary>
        private readonly string _elementId = $"grid_{Guid.NewGuid().ToString().Substring(0, 8)}";

        /// <summary>
        /// We keep track of all the rendered columns.
        /// </summary>
        public readonly List<Column<T>> RenderedColumns = new();

        #region Parameters

        /// <summary>
        /// Applied as the mud-elevation-{n} class only when Outlined is false.
        /// </summary>
        [Parameter] public int Elevation { get; set; } = 1;

        /// <summary>
        /// Raised from OnRowClickedAsync with the mouse args, the item and its index within the
        /// current page.
        /// </summary>
        [Parameter] public EventCallback<DataGridRowClickEventArgs<T>> RowClick { get; set; }

        /// <summary>
        /// Raised only by cells rendered in edit mode, meaning the column is editable, ReadOnly is
        /// false and EditMode is Cell.
        /// </summary>
        [Parameter] public EventCallback<DataGridCellClickedEventArgs<T>> CellClicked { get; set; }

        /// <summary>
        /// Raised by the CurrentPage setter when the page actually changes, and awaited again at
        /// the end of SetRowsPerPageAsync.
        /// </summary>
        [Parameter] public EventCallback PageStateChanged { get; set; }

        [Parameter] public bool Square { get; set; }

        [Parameter] public bool Outlined { get; set; }

        [Parameter] public bool Bordered { get; set; }

        /// <summary>
        /// Rendered inside a colgroup element only when set.
        /// </summary>
        [Parameter] public RenderFragment ColGroup { get; set; }

        [Parameter] public bool Dense { get; set; }

        [Parameter] public bool Hover { get; set; }

        [Parameter] public bool Striped { get; set; }

        [Parameter] public bool FixedHeader { get; set; }

        /// <summary>
        /// Whether to use virtualization for additional performance.
        /// </summary>
        [Parameter] public bool Virtualize { get; set; }

        /// <summary>
        /// Action to perform whenever the state of the pager changes. (CurrentPage, Total Elements)
        /// </summary>
        public Action PagerStateHasChangedEvent { get; set; }

        /// <summary>
        /// A space-delimited string of CSS classes to apply to every row.
        /// </summary>
        [Parameter]
        public string RowClass { get; set; }

        /// <summary>
        /// A CSS string to be applied to every row of this table.
        /// </summary>
        [Parameter]
        public string RowStyle { get; set; }

        /// <summary>
        /// A function returning a space-delimited string of CSS classes to apply to each row, based upon an item and its index in the collection.
        /// </summary>
        [Parameter]
        public Func<T, int, string> RowClassFunc { get; set; }

        /// <summary>
        /// A function returning a style string to apply to each row, based upon an item and its index in the collection.
        /// </summary>
        [Parameter]
        public Func<T, int, string> RowStyleFunc { get; set; }

        /// <summary>
        /// Only the Cell value changes rendering, and only together with ReadOnly false and an
        /// editable column.
        /// </summary>
        [Parameter] public DataGridEditMode? EditMode { get; set; }

        /// <summary>
        /// Backing field that may hold null; the getter substitutes an empty array so readers never
        /// see null.
        /// </summary>
        private IEnumerable<T> _items;
        [Parameter]
        public IEnumerable<T> Items
        {
            get => _items ?? Array.Empty<T>();
            set
            {
                // Assigning the same collection again, for example on a parent re-render, returns
                // here without raising the pager callback.
                if (Equals(_items, value))
                {
                    return;
                }
                _items = value;
                // The callback is queued on the renderer's dispatcher and not awaited, so it runs
                // after this setter returns.
                if (PagerStateHasChangedEvent != null)
                {
                    InvokeAsync(PagerStateHasChangedEvent);
                }
            }
        }

        /// <summary>
        /// Displays a loading progress bar if set. Otherwise, it renders the table data as usual.
        /// </summary>
        [Parameter]
        public bool Loading { get; set; }

        /// <summary>
        /// Colour of the indeterminate progress bar in the loading row.
        /// </summary>
        [Parameter] public Color LoadingProgressColor { get; set; } = Color.Info;

        [Parameter] public bool HorizontalScrollbar { get; set; }

        /// <summary>
        /// The Container mode turns on horizontal overflow and max-content width the same way
        /// HorizontalScrollbar does.
        /// </summary>
        [Parameter] public ResizeMode ColumnResizeMode { get; set; }

        /// <summary>
        /// Defaults to true, so cell editing needs an explicit false.
        /// </summary>
        [Parameter] public bool ReadOnly { get; set; } = true;

        /// <summary>
        /// Optional set a class for the header row of the DataGrid
        /// </summary>
        [Parameter]
        public string HeaderClass { get; set; }


        /// <summary>
        /// Set a height that the datagrid won't exceed. The grid will become scrollable.
        /// </summary>
        [Parameter]
        public string Height { get; set; }

        [Parameter] public RenderFragment Header { get; set; }

        [Parameter] public RenderFragment Columns { get; set; }

        [Parameter] public RenderFragment NoRecordsContent { get; set; }

        [Parameter] public RenderFragment LoadingContent { get; set; }

        [Parameter] public RenderFragment PagerContent { get; set; }

        /// <summary>
        /// Handed to the resize service when it is first created.
        /// </summary>
        [Inject] private IEventListener EventListener { get; set; }

        [Inject] private IKeyInterceptorService KeyInterceptorService { get; set; }

        [Inject] private IJSRuntime JsRuntime { get; set; }


        /// <summary>
        /// Raised by Ctrl+Alt+F in HandleKeyDown and not awaited.
        /// </summary>
        [Parameter] public EventCallback OnFocusSearchRequested { get; set; }


        /// <summary>
        /// The number of rows per page (only valid if pagination is enabled).
        /// </summary>
        [Parameter]
        public int RowsPerPage
        {
            // Reads 10 until a size has been stored in _rowsPerPage.
            get => _rowsPerPage ?? 10;
            set
            {
                // Once a size is stored, later parameter values are ignored here. For example,
                // after 25 is stored, a parameter value of 50 leaves the grid at 25; later changes
                // have to go through SetRowsPerPageAsync.
                if (_rowsPerPage is not null)
                {
                    return;
                }

                // Queued on the dispatcher and not awaited; SetRowsPerPageAsync also resets the
                // page to 0 and raises PageStateChanged.
                InvokeAsync(() => SetRowsPerPageAsync(value));
            }
        }

        /// <summary>
        /// The current page (only valid if pagination is enabled).
        /// </summary>
        [Parameter]
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // An unchanged page neither re-renders nor raises the event.
                if (_currentPage == value)
                {
                    return;
                }


                _currentPage = value;
                // The re-render is queued through the dispatcher, and the event task is not
                // awaited; its failures go to CatchAndLog.
                InvokeAsync(StateHasChanged);
                PageStateChanged.InvokeAsync().CatchAndLog();
            }
        }


        /// <summary>
        /// Writes the field directly, bypassing the setter, so no re-render is queued and
        /// PageStateChanged is not raised.
        /// </summary>
        public void ResetCurrentPageToDefault()
        {
            _currentPage = 0;
        }

        /// <summary>
        /// With a pager, only the slice for CurrentPage; without one, every item. For example,
        /// RowsPerPage 10 and CurrentPage 2 yield items 20 to 29.
        /// </summary>
        internal IEnumerable<T> CurrentPageItems => PagerContent is not null
            ? GetItemsOfPage(CurrentPage, RowsPerPage)
            : FilteredItems;

        /// <summary>
        /// Only includes the visible items based on the applied sort and filter options.
        /// </summary>
        public IEnumerable<T> FilteredItems => Items;

        #endregion Parameters

        #region Computations & Actions

        /// <summary>
        /// All the CSS for the DataGrid class
        /// </summary>
        protected string Classname =>
            new CssBuilder("mud-table")
                .AddClass("mud-data-grid")
                .AddClass("mud-table-dense", Dense)
                .AddClass("mud-table-hover", Hover)
                .AddClass("mud-table-bordered", Bordered)
                .AddClass("mud-table-striped", Striped)
                .AddClass("mud-table-outlined", Outlined)
                .AddClass("mud-table-square", Square)
                .AddClass("mud-table-sticky-header", FixedHeader)
                .AddClass($"mud-elevation-{Elevation}", !Outlined)
                .AddClass(Class)
                .Build();

        /// <summary>
        /// Adds overflow-x auto when horizontal scrolling or container resizing is on, then appends
        /// the user's Style.
        /// </summary>
        protected string GridStyle =>
            new StyleBuilder()
                .AddStyle("overflow-x", "auto", HorizontalScrollbar || ColumnResizeMode == ResizeMode.Container)
                .AddStyle(Style)
                .Build();

        /// <summary>
        /// Height is set only for a non-blank value. The max-content width is dropped when any
        /// column is sticky, and display block comes from HorizontalScrollbar alone.
        /// </summary>
        protected string TableStyle =>
            new StyleBuilder()
                .AddStyle("height", Height, !string.IsNullOrWhiteSpace(Height))
                .AddStyle("width", "max-content",
                    (HorizontalScrollbar || ColumnResizeMode == ResizeMode.Container) && !HasStickyColumns)
                .AddStyle("display", "block", HorizontalScrollbar)
                .Build();

        /// <summary>
        /// Adds the col-resize cursor while a resize is in progress.
        /// </summary>
        protected string TableClass =>
            new CssBuilder("mud-table-container")
                .AddClass("cursor-col-resize", IsResizing)
                .Build();

        protected string HeadClassname =>
            new CssBuilder("mud-table-head")
                .AddClass(HeaderClass)
                .Build();

        /// <summary>
        /// Set from outside this class and only read by TableClass, so a change shows on the next
        /// render.
        /// </summary>
        internal bool IsResizing { get; set; }

        /// <summary>
        /// The number of multiples of Count that you need to view all the items.  (Count * N &lt; TotalItems)
        /// </summary>
        protected int NumPages => FilteredItems?.Any() != true
            ? 0
            : (int)Math.Ceiling(FilteredItems.Count() / (double)RowsPerPage);

        /// <summary>
        /// Created on first use by ResizeService and reused afterwards.
        /// </summary>
        private DataGridColumnResizeService<T> _resizeService;
        /// <summary>
        /// Built with this grid and the injected EventListener on first access; every later call
        /// returns the same instance.
        /// </summary>
        internal DataGridColumnResizeService<T> ResizeService => _resizeService ??= new(this, EventListener);

        /// <summary>
        /// Passes the current RenderedColumns and resize mode along and returns the service's
        /// result unchanged.
        /// </summary>
        internal async Task<bool> StartResizeColumn(HeaderCell<T> headerCell, double clientX)
        {
            return await ResizeService.StartResizeColumn(headerCell, clientX, RenderedColumns, ColumnResizeMode);
        }

        /// <summary>
        /// True if any column is pinned left or right.
        /// </summary>
        private bool HasStickyColumns => RenderedColumns.Any(x => x.StickyLeft || x.StickyRight);

        /// <summary>
        /// Cached scrollbar width, empty until JS reports a positive value.
        /// </summary>
        private IMaybe<double> _calculatedScrollBar = Actually.No<double>();

        /// <summary>
        /// Filled by the element reference capture on the table container div during rendering.
        /// </summary>
        private ElementReference _gridElement;

        /// <summary>
        /// Returns the container's rendered height minus the scrollbar width when a horizontal bar
        /// is visible. For example, a 400 px rect with a visible bar and a cached width of 17 gives
        /// 383; with no bar it gives 400.
        /// </summary>
        internal async Task<double> GetActualHeight()
        {
            if (_calculatedScrollBar.IsNone())
            {
                // Called by its global JS name through IJSRuntime, so the page must define
                // getScrollbarWidth.
                var calculatedWidth = await JsRuntime.InvokeAsync<double>("getScrollbarWidth");
                // A zero or negative width is not cached, so the next call measures again and
                // nothing is subtracted meanwhile.
                if (calculatedWidth > 0)
                {
                    _calculatedScrollBar = calculatedWidth.ToSome();
                }
            }

            var hasVisualHorizontalBar =
                await JsRuntime.InvokeAsync<bool>("gridHasHorizontalScrollBar", _elementId);

            // The bounding rect comes from _gridElement, so the container must already be rendered
            // when this is called.
            return (await _gridElement.MudGetBoundingClientRectAsync()).Height -
                   (hasVisualHorizontalBar && _calculatedScrollBar.TryGetValue(out var barHeight) ? barHeight : 0);
        }

        /// <summary>
        /// Called after done rendering
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Subscribes only once, after the first render, when the div carrying _elementId
            // exists in the DOM.
            if (firstRender)
            {
                // Both cases of each letter are registered for keydown, so Shift or Caps Lock
                // still reach HandleKeyDown, which lowercases the key.
                var options = new KeyInterceptorOptions("mud-data-grid",
                    new KeyOptions()
                    {
                        Key = "F",
                        SubscribeDown = true
                    },
                    new KeyOptions()
                    {
                        Key = "f",
                        SubscribeDown = true
                    },
                    new KeyOptions()
                    {
                        Key = "B",
                        SubscribeDown = true
                    },
                    new KeyOptions()
                    {
                        Key = "b",
                        SubscribeDown = true
                    },
                    new KeyOptions()
                    {
                        Key = "N",
                        SubscribeDown = true
                    },
                    new KeyOptions()
                    {
                        Key = "n",
                        SubscribeDown = true
                    }
                );

                // Keyed by _elementId, the same value Dispose later passes to UnsubscribeAsync.
                await KeyInterceptorService.SubscribeAsync(_elementId, options, HandleKeyDown);
            }
            else
            {
                // Every later render synchronously invokes the pager callback, so a pager can
                // refresh its display after the grid renders.
                PagerStateHasChangedEvent?.Invoke();
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Acts only when both Ctrl and Alt are held and a key is present. For example, Ctrl+Alt+N
        /// moves to the next page, while Ctrl+N alone does nothing.
        /// </summary>
        internal void HandleKeyDown(KeyboardEventArgs args)
        {
            if (!(args.CtrlKey && args.AltKey) || string.IsNullOrEmpty(args.Key))
            {
                return;
            }

            // Keys other than f, b and n fall through and are ignored.
            switch (args.Key.ToLower())
            {
                case "f":
                    OnFocusSearchRequested.InvokeAsync().CatchAndLog();
                    return;
                case "b":
                    // NavigateTo clamps the result, so pressing this on page 0 stays on page 0.
                    NavigateTo(Page.Previous);
                    return;
                case "n":
                    NavigateTo(Page.Next);
                    return;
            }
        }

        /// <summary>
        /// n is zero-based. A negative page, a non-positive size or a loading grid gives an empty
        /// result. For example, n 2 with size 10 skips 20 and takes 10, and a page past the end
        /// yields nothing.
        /// </summary>
        protected IEnumerable<T> GetItemsOfPage(int n, int pageSize)
        {
            if (n < 0 || pageSize <= 0 || Loading)
            {
                return Array.Empty<T>();
            }

            return FilteredItems?.Skip(n * pageSize).Take(pageSize);
        }

        internal void AddColumn(Column<T> column)
        {
            // A column tagged "select-column" goes to the front so it renders first; every other
            // column is appended in arrival order.
            if (column.Tag?.ToString() == "select-column")
            {
                RenderedColumns.Insert(0, column);
                return;
            }

            RenderedColumns.Add(column);
        }

        internal async Task OnRowClickedAsync(MouseEventArgs args, T item, int rowIndex)
        {
            // Awaited, so the caller completes only after the RowClick handler does.
            await RowClick.InvokeAsync(new DataGridRowClickEventArgs<T>(args, item, rowIndex));
        }

        /// <summary>
        /// Gets the number of filtered items
        /// </summary>
        public int GetFilteredItemsCount() => FilteredItems?.Count() ?? 0;

        /// <summary>
        /// Navigate to a specific page. This will raise the <see cref="PageStateChanged"/> event.
        /// </summary>
        public void NavigateTo(Page page)
        {
            // Assigns through the CurrentPage setter, so the event fires only on an actual change.
            // For example, with 5 pages, Next from page 4 gives min(4, 5), so it stays at 4; Last
            // with no items gives max(0, -1), which is 0.
            CurrentPage = page switch
            {
                Page.First => 0,
                Page.Last => Math.Max(0, NumPages - 1),
                Page.Next => Math.Max(0, Math.Min(NumPages - 1, CurrentPage + 1)),
                Page.Previous => Math.Max(0, CurrentPage - 1),
                _ => CurrentPage
            };
        }

        /// <summary>
        /// Sets the number of rows to display per page
        /// </summary>
        /// <param name="size">Size</param>
        public async Task SetRowsPerPageAsync(int size)
        {
            // The same size returns without resetting the page or raising events.
            if (_rowsPerPage == size)
            {
                return;
            }

            _rowsPerPage = size;
            // The setter raises PageStateChanged itself when the page was not already 0, so the
            // event can fire twice for one size change.
            CurrentPage = 0;
            await PageStateChanged.InvokeAsync();
        }

        /// <summary>
        /// Zero-based page index.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// Null until a size is first stored; while null, RowsPerPage reads 10 and the parameter
        /// setter still accepts a value.
        /// </summary>
        internal int? _rowsPerPage;

        /// <summary>
        /// Lets collaborators request a grid re-render on the renderer's dispatcher.
        /// </summary>
        internal Task ExternalStateHasChanged() => InvokeAsync(StateHasChanged);

        #endregion Computations & Actions

        #region IDisposable

        /// <summary>
        /// After the first call the flag makes repeat calls do nothing. The unsubscribe task is
        /// started but not awaited.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    KeyInterceptorService.UnsubscribeAsync(_elementId).CatchAndLog();
                }

                _disposedValue = true;
            }
        }

        bool _disposedValue = false; // To detect redundant calls
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here; this keeps the standard dispose pattern for derived
            // classes.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable

        #region Rendering

        /// <summary>
        /// Two cascading values carry this grid, both fixed so consumers do not subscribe to
        /// changes. The first renders only the Columns fragment, outside the table, and the second
        /// renders the table itself, so the header and body loops run after the columns have had a
        /// chance to call AddColumn.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", _elementId);
            __builder.OpenComponent<CascadingValue<MudDataGrid<T>>>(2);
            __builder.AddComponentParameter(3, "IsFixed", true);
            __builder.AddComponentParameter(4, "Value", this);
            __builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(__builder3 =>
            {
                // Whatever the column components render appears here, before the table markup.
                __builder3.AddContent(6, Columns);
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(7, "\r\n\r\n    ");
            __builder.OpenComponent<CascadingValue<MudDataGrid<T>>>(8);
            __builder.AddComponentParameter(9, "IsFixed", true);
            __builder.AddComponentParameter(10, "Value", this);
            __builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(__builder4 =>
            {
                __builder4.OpenElement(12, "div");
                // Arbitrary user attributes go first, so the class and style added next take
                // precedence over any the user passed; Class and Style still reach them through
                // Classname and GridStyle.
                __builder4.AddMultipleAttributes(13, UserAttributes);
                __builder4.AddAttribute(14, "class", Classname);
                __builder4.AddAttribute(15, "style", GridStyle);
                if (Items is not null)
                {
                    __builder4.OpenElement(16, "div");
                    __builder4.AddAttribute(17, "class", TableClass);
                    __builder4.AddAttribute(18, "style", TableStyle);

                    // Captures the table container for GetActualHeight.
                    __builder4.AddElementReferenceCapture(19, (__value) => _gridElement = __value);

                    __builder4.OpenElement(20, "table");
                    __builder4.AddAttribute(21, "class", "mud-table-root");

                    if (ColGroup is not null)
                    {

                        __builder4.OpenElement(22, "colgroup");
                        __builder4.AddContent(23, ColGroup);
                        __builder4.CloseElement();
                    }

                    __builder4.OpenElement(24, "thead");
                    __builder4.AddAttribute(25, "class", HeadClassname);

                    // Only the Header fragment sees IsOnlyHeader as true.
                    __builder4.OpenComponent<CascadingValue<bool>>(26);
                    __builder4.AddComponentParameter(27, "Name", "IsOnlyHeader");
                    __builder4.AddComponentParameter(28, "Value", true);
                    __builder4.AddComponentParameter(29, "IsFixed", true);
                    __builder4.AddComponentParameter(30, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        __builder5.AddContent(31, Header);
                    }));
                    __builder4.CloseComponent();
                    __builder4.AddMarkupContent(32, "\r\n                            ");

                    __builder4.OpenElement(33, "tr");
                    __builder4.AddAttribute(34, "class", "mud-table-row");

                    // One HeaderCell per entry in RenderedColumns; the Hidden check is applied
                    // only in the body loop below.
                    foreach (var column in RenderedColumns)
                    {
                        {
                            __builder4.OpenComponent<Client.Web.Component.Shared.Components.CustomDataGrid.HeaderCell<T>>(35);
                            __builder4.AddComponentParameter(36, "Column", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Client.Web.Component.Shared.Components.CustomDataGrid.Column<T>>(column));
                            __builder4.CloseComponent();
                        }

                    }

                    __builder4.CloseElement();

                    __builder4.CloseElement();

                    __builder4.AddMarkupContent(37, "\r\n                        ");

                    __builder4.OpenElement(38, "tbody");
                    __builder4.AddAttribute(39, "class", "mud-table-body");


                    // The progress row spans 1000 columns so it covers any column count.
                    if (Loading == true)
                    {

                        __builder4.OpenElement(40, "tr");

                        __builder4.OpenElement(41, "td");

                        __builder4.AddAttribute(42, "colspan", "1000");
                        __builder4.AddAttribute(43, "class", "mud-table-loading");

                        __builder4.OpenComponent<MudProgressLinear>(44);
                        __builder4.AddComponentParameter(45, "Color", LoadingProgressColor);
                        __builder4.AddComponentParameter(46, "Class", "mud-table-loading-progress");
                        __builder4.AddComponentParameter(47, "Indeterminate", true);
                        __builder4.CloseComponent();

                        __builder4.CloseElement();

                        __builder4.CloseElement();
                    }
                    // Materialised once per render so the virtualizer and the IndexOf lookup below
                    // share one snapshot.
                    var items = (CurrentPageItems?.ToList() ?? new List<T>());
                    // Data rows appear only when not loading and the page has items; otherwise the
                    // fallback row below may appear.
                    if (Loading != true && items.Any())
                    {

                        // Virtualize toggles windowing; with it off, MudVirtualize renders every
                        // item.
                        __builder4.OpenComponent<MudVirtualize<T>>(48);
                        __builder4.AddComponentParameter(49, "Enabled", Virtualize);
                        __builder4.AddComponentParameter(50, "Items", items);
                        __builder4.AddComponentParameter(51, "ChildContent", (RenderFragment<T>)(item => __builder6 =>
                        {
                            // The click handler runs after rendering, so each row keeps its own
                            // copy. The index is the item's position in the current page's
                            // snapshot, whichever rows the virtualizer renders, so it is a
                            // position within the current page, not within Items.
                            var tmpRowIndex = items.IndexOf(item);

                            string computedRowClass, computedRowStyle;


                            {
                                // Starts from RowClass and appends whatever RowClassFunc returns
                                // for this item and its page index.
                                computedRowClass = new CssBuilder(RowClass)
                                    .AddClass(RowClassFunc?.Invoke(item, tmpRowIndex))
                                    .Build();

                                // Joins the static RowStyle with the per-item RowStyleFunc result.
                                computedRowStyle = new StyleBuilder()
                                    .AddStyle(RowStyle)
                                    .AddStyle(RowStyleFunc?.Invoke(item, tmpRowIndex))
                                    .Build();
                            }

                            __builder6.OpenElement(52, "tr");
                            // mud-table-row always comes first, ahead of the computed classes.
                            __builder6.AddAttribute(53, "class", ("mud-table-row" + " " + (computedRowClass)));
                            __builder6.AddAttribute(54, "Style", computedRowStyle);
                            __builder6.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler<MouseEventArgs>(args => OnRowClickedAsync(args, item, tmpRowIndex))));
                            // Rows are keyed by item so Blazor keeps each row's element across
                            // re-renders; the same item appearing twice on a page gives duplicate
                            // keys, which Blazor rejects.
                            __builder6.SetKey(item);

                            // i is the column's position in RenderedColumns, hidden columns
                            // included, and is later passed as the cell click index.
                            foreach (var columnTuple in RenderedColumns.Select((c, i) => (c, i)))
                            {
                                var column = columnTuple.Item1;
                                var i = columnTuple.Item2;
                                // Hidden columns are skipped in the body.
                                if (!column.Hidden)
                                {
                                    __builder6.AddContent(56, Cell(column, item, i));
                                }
                            }

                            __builder6.CloseElement();
                        }));
                        __builder4.CloseComponent();
                    }
                    else if (Loading ? LoadingContent != null : NoRecordsContent != null)
                    {

                        // Shown while loading if LoadingContent is set, or when no items are shown
                        // and NoRecordsContent is set; while loading it sits below the progress
                        // row.
                        __builder4.OpenElement(57, "tr");

                        __builder4.OpenElement(58, "th");

                        __builder4.AddAttribute(59, "colspan", "1000");
                        __builder4.AddAttribute(60, "class", "mud-table-empty-row");

                        __builder4.OpenElement(61, "div");
                        __builder4.AddAttribute(62, "Class", "my-3");

                        if (Loading)
                        {
                            __builder4.AddContent(63, LoadingContent);
                        }
                        else
                        {
                            __builder4.AddContent(64, NoRecordsContent);
                        }

                        __builder4.CloseElement();

                        __builder4.CloseElement();

                        __builder4.CloseElement();
                    }

                    __builder4.CloseElement();

                    __builder4.CloseElement();

                    __builder4.CloseElement();

                    // The pager sits below the table inside the grid div, and its presence alone
                    // switches CurrentPageItems to paged slices.
                    if (PagerContent is not null)
                    {
                        __builder4.OpenElement(65, "div");
                        __builder4.AddAttribute(66, "class", "mud-table-pagination");
                        __builder4.AddContent(67, PagerContent);
                        __builder4.CloseElement();
                    }
                }

                __builder4.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        /// <summary>
        /// Builds a new Cell wrapper on every render. Editable cells in cell edit mode get a td
        /// from here; otherwise the CellTemplate output is added directly, so that template must
        /// supply its own td, and a column with neither template renders nothing.
        /// </summary>
        internal RenderFragment Cell(Column<T> column, T tItem, int index) => __builder =>
        {
            var cell = new Cell<T>(this, column, tItem);
            if (column.IsEditable && !ReadOnly &&
                EditMode == DataGridEditMode.Cell)
            {
                __builder.OpenElement(68, "td");
                __builder.AddAttribute(69, "data-label", column.ComputedTitle);
                __builder.AddAttribute(70, "class", cell.ComputedClass);
                __builder.AddAttribute(71, "style", cell.ComputedStyle);
                // The click reports the column index received from the row loop.
                __builder.AddAttribute<MouseEventArgs>(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BlazorEventUtil.AsNonRenderingEventHandler<MouseEventArgs>(args => HandleCellClicked(args, cell, index))));
                if (column.EditTemplate is not null)
                {
                    __builder.AddContent(73, column.EditTemplate(cell.CellContext));
                }
                else
                {
                    // Placeholder text shown when an editable column has no edit template.
                    __builder.AddMarkupContent(74, "<p>* Missing Edit Template *</p>");
                }
                __builder.CloseElement();
            }
            else if (column.CellTemplate is not null)
            {
                __builder.AddContent(75, column.CellTemplate(cell.CellContext));
            }
        };

        private async Task HandleCellClicked(MouseEventArgs args, Cell<T> cell, int index)
        {
            // The index argument here is the column position from the row loop, not a row index.
            await this.CellClicked.InvokeAsync(new DataGridCellClickedEventArgs<T>(args, cell.Item, index));
        }

        #endregion Rendering
    }
}
