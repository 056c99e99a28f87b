/*
 * Holds two flags that tell the view whether preload data and sync work data exist; the presenter
 * sets them through Initialize.
 */
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.MyData;

namespace Client.ViewModels;

public class MyDataViewModel(IMyDataViewPresenter presenter) : ViewPresenterModel<IMyDataView, IMyDataViewPresenter>(presenter, Fun.Nop), IMyDataView
{
    public void Initialize(bool hasPreloadData, bool hasSyncWorkData)
    {
        HasPreloadData = hasPreloadData;
        HasSyncWorkData = hasSyncWorkData;
        // A change notification is raised only for HasPreloadData.
        RaisePropertyChanged(nameof(HasPreloadData));
    }

    public bool HasPreloadData { get; private set; }

    public bool HasSyncWorkData { get; private set; }
}
