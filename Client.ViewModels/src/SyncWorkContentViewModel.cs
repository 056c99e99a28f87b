/*
 * Holds one application's sync-work items as SyncWorkItemViewModel rows built from SyncWorkItem
 * values, and hands user actions back to its presenter. Initialize sets the title and replaces the
 * whole list. UpdateSyncWorkItemStatus swaps in a fresh row for the item with the same
 * QueuedExecutionId. Each row's menu action starts the presenter's OnOpenContextualMenu with that
 * item. When the presenter then calls OpenContextualMenu, a menu view model is wrapped in event
 * args and raised through ContextualOpened.
 */
using ElbeRix.Framework.Util;
using System;
using System.Collections.Immutable;
using System.Linq;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using Client.Glossary;

namespace Client.ViewModels;

public class SyncWorkContentViewModel(ISyncWorkContentViewPresenter presenter) : ViewPresenterModel<ISyncWorkContentView, ISyncWorkContentViewPresenter>(presenter, Fun.Nop), ISyncWorkContentView
{
    private string _applicationTitle;
    public event EventHandler<SyncWorkContextualMenuOpenEventArgs>? ContextualOpened;

    public string ApplicationTitle
    {
        get => _applicationTitle;
        set
        {
            if (_applicationTitle == value)
                return;

            _applicationTitle = value;
            RaisePropertyChanged(nameof(ApplicationTitle));
        }
    }

    /// <summary>
    /// Starts empty so Count and FindIndex work before Initialize. The setter has no equality check
    /// and raises a change on every assignment, as each update assigns a new immutable list.
    /// </summary>
    private ImmutableList<SyncWorkItemViewModel> _syncWork = [];
    public ImmutableList<SyncWorkItemViewModel> SyncWork
    {
        get => _syncWork;
        set
        {
            _syncWork = value;
            RaisePropertyChanged(nameof(SyncWork));
        }
    }

    public void Initialize(string appTitle, ImmutableList<SyncWorkItem> items)
    {
        ApplicationTitle = appTitle;
        SyncWork = items.Select(ToViewModel).ToImmutableList();
    }

    public void UpdateSyncWorkItemStatus(SyncWorkItem item)
    {
        // Updates that arrive before Initialize, or for an item not in the list, are dropped, not
        // appended.
        if (SyncWork.Count == 0) return;
        var viewmodel = ToViewModel(item);
        var indexOf = SyncWork.FindIndex(i => i.QueuedExecutionId == item.QueuedExecutionId);
        if (indexOf < 0) return;
        
        SyncWork = SyncWork.SetItem(indexOf, viewmodel);
    }

    public void OpenContextualMenu(ISyncWorkItemContextualMenuPresenter presenter)
    {
        var args = new SyncWorkContextualMenuOpenEventArgs(new SyncWorkItemContextualMenuViewModel(presenter));
        ContextualOpened?.Invoke(this, args);
    }

    public void CopyErrorMessage(SyncWorkItem item)
    {
    }

    private SyncWorkItemViewModel ToViewModel(SyncWorkItem item)
    {
        return new SyncWorkItemViewModel(item, () =>
        {
            Presenter.OnOpenContextualMenu.Start(item);
        });
    }
}

public class SyncWorkContextualMenuOpenEventArgs : EventArgs
{
    public SyncWorkItemContextualMenuViewModel ViewModel { get; }

    public SyncWorkContextualMenuOpenEventArgs(SyncWorkItemContextualMenuViewModel viewModel)
    {
        ViewModel = viewModel;
    }
}
