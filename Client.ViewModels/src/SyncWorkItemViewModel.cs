/*
 * Presents one SyncWorkItem as read-only display properties, and forwards a menu request to the
 * action supplied at construction.
 */
using System;
using System.Linq;
using ElbeRix.Framework.Util;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.MyData;

namespace Client.ViewModels;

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
    public string ErrorTitle => _syncWorkItem.ErrorTitle;
    public IMaybe<string> ErrorMessage => _syncWorkItem.ErrorMessage;
    /// <summary>
    /// Missing details become an empty string. ErrorClipboardText drops blank parts, so an item
    /// with a title but no message and no details copies as the title alone.
    /// </summary>
    public string ErrorDetails => _syncWorkItem.ErrorDetails.Otherwise(string.Empty);
    public DateTimeOffset QueuedAt => _syncWorkItem.QueuedAt;

    /// <summary>
    /// The failure as it is copied out: its title, message and details, each on its own line.
    /// </summary>
    public string ErrorClipboardText => string.Join(Environment.NewLine,
        new[] { ErrorTitle, ErrorMessage.Otherwise(string.Empty), ErrorDetails }.Where(text => !string.IsNullOrWhiteSpace(text)));

    /// <summary>
    /// When built by SyncWorkContentViewModel, this callback starts the presenter's menu command
    /// for this item.
    /// </summary>
    public void OpenContextualMenu()
    {
        _openContextualMenu();
    }
}
