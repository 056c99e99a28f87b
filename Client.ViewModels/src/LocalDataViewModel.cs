/*
 * Backs the list of applications that have local data. UpdateItems, which Initialize also uses,
 * rebuilds the list with one row per app, and each row's click reaches RaiseApplicationChanged
 * with its AppId. UpdateItem refreshes an existing row in place. The base gets Fun.Nop, so
 * creating this starts no presenter call.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home.Applications.LocalData;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class LocalDataViewModel(ILocalDataViewPresenter presenter) : ViewPresenterModel<ILocalDataView, ILocalDataViewPresenter>(presenter, Fun.Nop), ILocalDataView
{
    private IReadOnlyList<LocalDataApplicationItemViewModel>? _applicationsWithLocalData;

    public void StartDownloadingLocalDataResources()
    {
        Presenter.OnStartDownloadingLocalDataResources.Start();
    }

    #region Main

    public IReadOnlyList<LocalDataApplicationItemViewModel>? ApplicationsWithLocalData
    {
        get => _applicationsWithLocalData;
        set
        {
            _applicationsWithLocalData = value;
            // Assigning null stores it without a notification, so bindings keep showing the
            // previous list.
            if (value != null)
            {
                RaisePropertyChanged(nameof(ApplicationsWithLocalData));
            }
        }
    }

    public event EventHandler<AppId>? RaiseApplicationChanged;

    #endregion

    public void Initialize(List<AppWithLocalData> apps)
    {
        UpdateItems(apps);
    }

    private void RaiseUpdateChanged(AppId appId)
    {
        RaiseApplicationChanged?.Invoke(this, appId);
    }

    /// <summary>
    /// Does nothing if the list was never set or no row has this AppId. A match updates itself and
    /// raises its own notification, so the list property stays unchanged.
    /// </summary>
    public void UpdateItem(AppWithLocalData app)
    {
        if (ApplicationsWithLocalData == null)
        {
            return;
        }

        ApplicationsWithLocalData.FirstOrNone(item => item.AppId == app.AppId)
            .IfSome(model => model.Update(app));
    }

    public void UpdateItems(List<AppWithLocalData> apps)
    {
        // RaiseUpdateChanged is passed as each row's callback, so a row click raises
        // RaiseApplicationChanged from this view model.
        ApplicationsWithLocalData = apps.Select(x => new LocalDataApplicationItemViewModel(x, RaiseUpdateChanged)).ToList();
    }

    public void TransitionToLocalDataContentView(AppId appId)
    {
    }
}
