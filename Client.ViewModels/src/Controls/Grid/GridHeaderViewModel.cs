/*
 * Grid header view model that enrols with its presenter in the constructor and starts its
 * initialization. Initialize sets every displayed value in one pass without notifications. The two
 * update methods each change a single value and raise that property's change, so a bound view
 * follows view-mode and busy changes.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.CameraScanning;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid.Header;
using ElbeRix.Flow.Client.Presenter.Values;

namespace Client.ViewModels.Controls.Grid;

public class GridHeaderViewModel: ControlViewModel, IGridHeaderView
{
    public GridHeaderViewModel(IGridHeaderPresenter presenter, Action<IControlPresenter> presenterGotFocus) :
        base(presenter, presenterGotFocus)
    {
        presenter.Enrol(this);
        presenter.OnInitialize.Start();
    }

    public bool SupportCameraScan { get; private set; }

    public bool Busy { get; private set; }

    public string Filter { get; private set; } = null!;

    public GridViewMode ViewMode { get; private set; }

    public string Title { get; private set; } = null!;

    public IGridStrings Strings { get; private set; } = null!;

    public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

    /// <summary>
    /// Raises no property change, so these values reach only a view that reads them afterwards.
    /// </summary>
    public void Initialize(string title, GridViewMode viewMode, string filter, bool isBusy,
        bool supportCameraScan, IGridStrings strings)
    {
        Title = title;
        ViewMode = viewMode;
        Filter = filter;
        Busy = isBusy;
        SupportCameraScan = supportCameraScan;
        Strings = strings;
    }

    public void UpdateViewMode(GridViewMode viewMode)
    {
        ViewMode = viewMode;
        RaisePropertyChanged(nameof(ViewMode));
    }

    public void UpdateBusyness(bool isBusy)
    {
        Busy = isBusy;
        RaisePropertyChanged(nameof(Busy));
    }
}
