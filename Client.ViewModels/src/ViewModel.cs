/*
 * Gives view models property change notices and a load mask that either toggles IsBusy or forwards
 * to a replacement mask set by OverrideLoadMask. ViewPresenterModel adds enrolment with a
 * presenter and keeps the handle needed to unenrol later.
 */
using System.ComponentModel;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public abstract class ViewModel : INotifyPropertyChanged, ILoadMask
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void RaisePropertyChanged(string property)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }

    private ILoadMask? _loadMask;
    public bool IsBusy { get; private set; }

    void ILoadMask.Hide()
    {
        // Once an override is set, showing and hiding go only to it and IsBusy no longer changes.
        if (null != _loadMask)
        {
            _loadMask.Hide();
            return;
        }

        IsBusy = false;
        RaisePropertyChanged(nameof(IsBusy));
    }

    void ILoadMask.Show()
    {
        if (null != _loadMask)
        {
            _loadMask.Show();
            return;
        }

        IsBusy = true;
        RaisePropertyChanged(nameof(IsBusy));
    }

    public void SetLoadMaskBusyness(bool busy)
    {
        // Calls go through the interface so that an override set with OverrideLoadMask applies
        // here too.
        if (busy)
            ((ILoadMask)this).Show();
        else
            ((ILoadMask)this).Hide();
    }

    public void OverrideLoadMask(ILoadMask loadMask)
    {
        _loadMask = loadMask;
    }
}

public abstract class ViewPresenterModel<TView, TPresenter>(
    TPresenter presenter,
    Action initialize
) : ViewModel
    where TPresenter : IViewPresenter<TView>
{
    private readonly SingleUse<Unenroller> _presenterUnenroller = new();
    private protected TPresenter Presenter { get; } = presenter;

    public void Enrol(TView view)
    {
        // The unenroller returned by enrolling is stored before the initialize callback runs, so
        // Unenrol can act on it later.
        _presenterUnenroller.Put(Presenter.Enrol(view));
        initialize();
    }

    public void Unenrol()
    {
        _presenterUnenroller.Do(u => u.Unenrol());
    }
}
