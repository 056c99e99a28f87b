/*
 * Shows a grid as read-only records. `Of` reads the variable into a `GridContent` whose write
 * callback drops every change. It then yields the header followed by one record presenter per row,
 * or the header and a no-rows presenter. Each presenter only initialises its view with fixed
 * flags: records mode, an empty filter, no camera scan, rows neither selectable nor editable, and
 * adding off. `GridContainer` pairs a table presenter with its querist for the full-screen
 * presenter.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.CameraScanning;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Empty;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Header;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Record;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Table;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A grid shown as records (<see cref="GridViewMode.Records"/>): its header, then one read-only
/// record per row, or the no-rows note; the variable moves on as it came.
/// </summary>
public static class GridRecords
{
    public static IEnumerable<IStepControl> Of(ControlContext context, IGridStrings strings)
    {
        // Nothing here edits cells, so the no-op writer leaves the variable exactly as it came.
        var content = new GridContent(context.Item.Value, context.Item.Options, _ => { });
        // A single snapshot of the ids serves both the count check and the records built from it.
        var rows = content.RowIds;
        // Three records give four controls (the header and three records); an empty sequence gives
        // two, the header and the note.
        return rows.Count == 0
            ? [new GridHeaderPresenter(context, strings), new GridEmptyPresenter(context, strings)]
            : [new GridHeaderPresenter(context, strings), .. rows.Select(rowId => new GridRecordPresenter(context,
                [.. content.Columns.Select(column => (column.Name, ValueTexts.Of(content.Cell(rowId, column)), Actually.No<ColorCode>()))]))];
    }
}

public sealed class GridHeaderPresenter(ControlContext context, IGridStrings strings) : ControlPresenter<IGridHeaderView>(context), IGridHeaderPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.GridHeader(this);

    protected override void Initialize(IGridHeaderView view) =>
        view.Initialize(Label, GridViewMode.Records, filter: "", isBusy: false, supportCameraScan: false, strings);
}

/// <summary>
/// Each field is a column name, that cell's display text and no colour, in the order of the
/// content's columns.
/// </summary>
public sealed class GridRecordPresenter(ControlContext context, IReadOnlyList<(string title, string value, IMaybe<ColorCode> color)> fields)
    : ControlPresenter<IGridRecordView>(context), IGridRecordPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.GridRecord(this);

    /// <summary>
    /// The record as a whole has no colour, and it can be neither selected nor edited.
    /// </summary>
    protected override void Initialize(IGridRecordView view) =>
        view.Initialize(Actually.No<ColorCode>(), fields, isSelectable: false, isSelected: false, isEditable: false);
}

public sealed class GridEmptyPresenter(ControlContext context, IGridStrings strings) : ControlPresenter<IGridEmptyView>(context), IGridEmptyPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.GridEmpty(this);

    /// <summary>
    /// The add text is passed, but adding stays disabled.
    /// </summary>
    protected override void Initialize(IGridEmptyView view) => view.Initialize(strings.NoRows, strings.AddText, allowAdd: false);
}

/// <summary>
/// A grid's table presenter, with what it tells about it, kept for its full-screen view.
/// </summary>
public sealed record GridContainer(IGridTablePresenter Presenter, IGridTableQuerist Querist);

/// <summary>
/// The presenter of a grid shown on the whole screen, over the grid's container.
/// </summary>
public sealed class GridFullscreenViewPresenter(GridContainer gridContainer, IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    : IGridFullscreenViewPresenter;
