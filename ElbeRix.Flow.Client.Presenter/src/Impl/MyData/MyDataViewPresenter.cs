using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// My data: tells the view, as it enrols, whether there is local data and sync work to show.
/// </summary>
public class MyDataViewPresenter : IMyDataViewPresenter
{
    private readonly EnrolledView<IMyDataView> _view;

    public MyDataViewPresenter(MyDataViewBridge bridge, IUIThreadRunner uiThreadRunner, PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IMyDataView>(uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(async () =>
        {
            var hasSyncWorkData = await Task.Run(bridge.HasSyncWorkData);
            var hasPreloadData = bridge.HasPreloadData();
            await _view.Show(view => view.Initialize(hasPreloadData, hasSyncWorkData));
        });
    }

    /// <summary>
    /// Started as a view enrols.
    /// </summary>
    public PresenterAction OnInitialize { get; }

    public Unenroller Enrol(IMyDataView view)
    {
        var unenroller = _view.Enrol(view, _ => { });
        OnInitialize.Start();
        return unenroller;
    }
}
