/*
 * Presenter of a grid row's detail, which takes initialization, accept and delete, and its view,
 * which gets the cells as selectors and can be closed.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Cells;
using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Detail;

public interface IGridDetailPresenter : IViewPresenter<IGridDetailView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnAccept { get; }
    PresenterAction OnDelete { get; }
}

public interface IGridDetailView
{
    /// <summary>
    /// Each selector reaches its cell's presenter through IGridCellMapper, so the view can build
    /// one cell per kind.
    /// </summary>
    void Initialize(IEnumerable<IGridCellSelector> cellSelectors, bool isNew, string titleText, bool hasPrevious, bool hasNext, bool isDeletable, bool isBusy, ColorCode buttonColorCode);
    void Close();
}

public enum GridDetailMovement
{
    None,
    Previous,
    Next
}
