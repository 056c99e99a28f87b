/*
 * Its view only learns whether preload data and sync work data exist.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.MyData;

public interface IMyDataViewPresenter : IViewPresenter<IMyDataView>
{
}

public interface IMyDataView
{
    void Initialize(bool hasPreloadData, bool hasSyncWorkData);
}
