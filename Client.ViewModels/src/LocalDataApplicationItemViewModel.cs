/*
 * A bindable row for one app that has local data. It reads every displayed value from the current
 * AppWithLocalData snapshot and raises a notification when Update swaps that snapshot. Click
 * passes the row's AppId to the callback given by the owner.
 */
using System.ComponentModel;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Home.Applications.LocalData;
using ElbeRix.Flow.Client.Presenter.MyData;

namespace Client.ViewModels;

public class LocalDataApplicationItemViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Not readonly because Update replaces it; the getters read through this field, so they always
    /// show the latest snapshot.
    /// </summary>
    private AppWithLocalData _appWithLocalData;
    private readonly Action<AppId> _raiseEvent;

    public LocalDataApplicationItemViewModel(AppWithLocalData appWithLocalData, Action<AppId> raiseEvent)
    {
        _appWithLocalData = appWithLocalData;
        _raiseEvent = raiseEvent;
    }

    public AppId AppId => _appWithLocalData.AppId;
    public string? Title => _appWithLocalData.Title;
    public string Icon => _appWithLocalData.Icon;
    public string? IconColor => _appWithLocalData.IconColor;
    public DownloadStatus Status => _appWithLocalData.Status;

    public void Click()
    {
        _raiseEvent.Invoke(AppId);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void RaisePropertyChanged(string property)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    public void Update(AppWithLocalData app)
    {
        _appWithLocalData = app;
        // An empty name tells bindings that every property has changed.
        RaisePropertyChanged(string.Empty);
    }
}
