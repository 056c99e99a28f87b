using System;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.MyData;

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

    public QueuedExecutionId QueuedExecutionId => _syncWorkItem.QueuedExecutionId;
    public string Title => _syncWorkItem.Title;
    public SyncStatus Status => _syncWorkItem.Status;

    public void OpenContextualMenu()
    {
        _openContextualMenu();
    }
}
