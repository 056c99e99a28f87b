/*
 * Renders DataGridControl with bunit over a GridTableViewModel whose presenter, layout and
 * rows-per-page store all come from this test. Table fills the view on OnInitialize with two
 * columns and three rows, and it logs every other action and each detail presenter it creates into
 * _calls. Layout stores the width it is asked to lay out in _laidOutWidth. RenderGrid registers
 * the services the component resolves and must run before any query of the markup.
 */
using Bunit;
using Client.ViewModels;
using Client.ViewModels.Controls.Grid;
using Client.ViewModels.Misc;
using Client.Web.Component.Shared.Pages.Execution.Controls.Grid;
using Client.Web.Component.Shared.Services;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Flow.Client.Presenter.Version4Compatibility;
using ElbeRix.Flow.Strings;
using ElbeRix.Framework.Util;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

namespace Client.Web.Component.Shared.Tests;

public class GridControlTests : ComponentTest
{
    /// <summary>
    /// Shared by Table and Detail, in the order things happened.
    /// </summary>
    private readonly List<string> _calls = [];
    private readonly PresenterActionFactory _actions = new(e => throw e);
    /// <summary>
    /// Always answers 2 rows per page, so the three rows span two pages and only the first two
    /// show.
    /// </summary>
    private readonly RowsPerPage _rowsPerPage = new();
    /// <summary>
    /// The same instance goes to the view model and to the container, so the test can read the
    /// width the control stored.
    /// </summary>
    private readonly GridCalculatedSizeState _sizer = new();
    private int _laidOutWidth;

    private sealed class RowsPerPage : IGridRowProvider
    {
        public List<int> Put { get; } = [];
        public int GetRowsPerPage(Guid id) => 2;
        public void PutRowsPerPage(Guid id, int rowsPerPage) => Put.Add(rowsPerPage);
        public void ClearRowsPerPage() { }
    }

    /// <summary>
    /// Lays out two 100-wide columns whatever width it is given, after noting that width.
    /// </summary>
    private sealed class Layout(GridControlTests test) : IGridLayoutFactory, ITextMeasurerProvider
    {
        public Task<GridTableLayout> CreateLayout(ITextMeasurer header, ITextMeasurer body, int width, IColumnSizeLookup lookup)
        {
            test._laidOutWidth = width;
            return Task.FromResult(new GridTableLayout([100, 100]));
        }

        public ITextMeasurer GetTextMeasurer(TextMeasurerContext context, GridRowHeight rowHeight) => null!;
        public Task Setup() => Task.CompletedTask;
    }

    /// <summary>
    /// Keeps the enrolled view so OnInitialize can push columns and rows into it. The
    /// expression-bodied properties build a new action on each read.
    /// </summary>
    private sealed class Table(GridControlTests test) : IGridTablePresenter
    {
        private IGridTableView _view = null!;
        public Unenroller Enrol(IGridTableView view) { _view = view; return new Unenroller(() => { }); }
        public PresenterAction OnInitialize => test._actions.Create(() =>
        {
            // Three rows, checkmark selection and status None. The row-height and rows-per-page
            // keys vary per render.
            _view.Initialize([Column("Name"), Column("City")], [Row(1), Row(2), Row(3)], Actually.No<GridSorting>(), new Layout(test),
                GridSelectionMode.Checkmarks, false, false, false, "", "", "", "Rows", false, "", "Customers", "", false, false,
                SelectednessStatus.None, new GridInstanceId(Guid.Empty), GridRowHeight.Medium, false, Guid.NewGuid(), "");
            return Task.CompletedTask;
        });
        public PresenterAction OnStarted => Record("OnStarted");
        public PresenterAction<string> OnChangeFilter => Record<string>("OnChangeFilter");
        public PresenterAction<int> OnChangeSorting => Record<int>("OnChangeSorting");
        public PresenterAction<GridRowId> OnSelectRow => Record<GridRowId>("OnSelectRow");
        public PresenterAction<GridRowId> OnDeselectRow => Record<GridRowId>("OnDeselectRow");
        public PresenterAction OnSelectAllRows => Record("OnSelectAllRows");
        public PresenterAction OnDeselectAllRows => Record("OnDeselectAllRows");
        public PresenterAction OnRefreshRows => Record("OnRefreshRows");
        public PresenterAction OnDeleteSelectedRows => Record("OnDeleteSelectedRows");
        public PresenterAction OnAddRow => Record("OnAddRow");

        /// <summary>
        /// Logs each requested row id. The test expects details only for the rows of the shown
        /// page.
        /// </summary>
        public Task<IGridDetailPresenter> CreateDetailPresenter(GridRowId rowId)
        {
            test._calls.Add($"detail {rowId}");
            return Task.FromResult<IGridDetailPresenter>(new Detail(test));
        }

        private PresenterAction Record(string name) => test._actions.Create(() => { test._calls.Add(name); return Task.CompletedTask; });
        private PresenterAction<T> Record<T>(string name) => test._actions.Create<T>(a => { test._calls.Add($"{name}({a})"); return Task.CompletedTask; });
    }

    /// <summary>
    /// A detail presenter of a row without cells, so the row's panel is ready at once.
    /// </summary>
    private sealed class Detail(GridControlTests test) : IGridDetailPresenter
    {
        private IGridDetailView _view = null!;
        public Unenroller Enrol(IGridDetailView view) { _view = view; return new Unenroller(() => { }); }
        /// <summary>
        /// Initializes with no cells, so a row's detail has nothing to load.
        /// </summary>
        public PresenterAction OnInitialize => test._actions.Create(() =>
        {
            _view.Initialize([], false, "", false, false, true, false, ColorCode.Black);
            return Task.CompletedTask;
        });
        public PresenterAction OnAccept => test._actions.Create(() => Task.CompletedTask);
        public PresenterAction OnDelete => test._actions.Create(() => Task.CompletedTask);
    }

    private static GridTableColumn Column(string title) => new(title, GridColumnType.Text, TextAlignment.Left, ColumnTextMode.None);

    private static GridRowId Id(int n) => new(new Guid(n, 0, 0, new byte[8]));

    /// <summary>
    /// Two text cells without colours, never selected.
    /// </summary>
    private static GridTableRow Row(int id) =>
        new(Id(id), () => false, [$"name {id}", $"city {id}"], Actually.No<ColorCode>(), [Actually.No<ColorCode>(), Actually.No<ColorCode>()], true, true);

    private IRenderedComponent<DataGridControl> RenderGrid()
    {
        // Loose mode makes unconfigured JS calls return defaults instead of failing the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The app's registrations come first. The test's singletons added after them win when a
        // single service is resolved.
        Services.Configure();
        Services.AddSingleton<IGridRowProvider>(_rowsPerPage);
        Services.AddSingleton(_sizer);
        Services.AddSingleton<IGridStrings>(new GridStrings(new Translations()));
        Services.AddSingleton<FocusManager>();
        Services.AddSingleton<TextAreaResizerService>();
        // Rendered first so MudBlazor popovers in the grid have a provider to attach to.
        Render<MudPopoverProvider>();

        // The view model's own width provider says 300. The layout below is driven by the resize
        // call instead.
        var grid = new GridTableViewModel(new Table(this), () => 300, _ => { }, new Layout(this), _sizer, null!);
        return Render<DataGridControl>(parameters => parameters.Add(p => p.ViewModel, grid));
    }

    [Fact]
    public async Task LaysOutForTheElementWidthAndSetsUpTheDetailsOfTheShownPageOnly()
    {
        var cut = RenderGrid();

        await cut.InvokeAsync(() => cut.Instance.OnGridContainerResize(500, 40));

        // 500 less the selection column (36 and twice the medium side padding of 6) and one per column.
        Assert.Equal(450, _laidOutWidth);
        // The sizer keeps the raw container width of 500, not the 450 given to the layout.
        Assert.Equal(500, _sizer.Get().Otherwise(0));
        // Distinct allows details to be asked for more than once. Row 3 is on the second page and
        // gets none.
        Assert.Equal([$"detail {Id(1)}", $"detail {Id(2)}"], _calls.Where(c => c.StartsWith("detail")).Distinct());
        Assert.Equal(2, cut.FindAll("tbody tr").Count);
        Assert.Contains("name 2", cut.Find("tbody").TextContent);
    }

    [Fact]
    public void SelectsAllFromTheHeaderAndARowFromItsBox()
    {
        var cut = RenderGrid();

        // The rows appear only after the asynchronous initialization, so the test waits for them.
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tbody tr").Count));
        cut.Find("thead input[type=checkbox]").Change(true);
        cut.FindAll("tbody input[type=checkbox]")[1].Change(true);

        // The match is case-sensitive, so "OnDeselect..." calls (lower-case "select") are left
        // out.
        Assert.Equal(["OnSelectAllRows", $"OnSelectRow({Id(2)})"], _calls.Where(c => c.Contains("Select")));
    }
}
