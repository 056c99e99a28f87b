/*
 * Presenter of a grid's header and its view, which gets the title, view mode, filter, busy state,
 * camera scan support and the grid's strings in one call.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.CameraScanning;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Header;

public interface IGridHeaderPresenter : IControlPresenter, IViewPresenter<IGridHeaderView>
{
    PresenterAction OnInitialize { get; }
}

public interface IGridHeaderView
{
    void Initialize(string title, GridViewMode viewMode, string filter, bool isBusy, bool supportCameraScan, IGridStrings strings);
}
