using System;
using ElbeRix.Flow.Client.Presenter;

namespace Client.ViewModels;

/// <summary>
/// Wraps one queued item and the action that opens its menu.
/// </summary>
public class SyncWorkItemViewModel
{
    private readonly SyncWorkItem _syncWorkItem;
    private readonly Action _openContextualMenu;

    public SyncWorkItemViewModel(SyncWorkItem syncWorkItem, Action openContextualMenu)
    {
        _syncWorkItem = syncWorkItem;
        _openContextualMenu = openContextualMenu;
    }

    public void OpenContextualMenu()
    {
        _openContextualMenu();
    }
}
