/*
 * Backs the context menu for one sync-work item. Initialize stores the item and announces the
 * change, and the retry and skip clicks start the matching presenter command with it. Before
 * Initialize both clicks do nothing, because the item is still null.
 */
using ElbeRix.Framework.Util;
using System.Collections.Generic;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Flow.Client.Presenter;

namespace Client.ViewModels;

public class SyncWorkItemContextualMenuViewModel(ISyncWorkItemContextualMenuPresenter presenter) : ViewPresenterModel<ISyncWorkItemContextualMenuView, ISyncWorkItemContextualMenuPresenter>(presenter, Fun.Nop), ISyncWorkItemContextualMenuView
{
    public SyncWorkItem? SyncWorkItem { get; private set; }

    public void Initialize(SyncWorkItem syncWorkItem, IReadOnlyList<SyncWorkContextualMenuItem> menuItems)
    {
        SyncWorkItem = syncWorkItem;
        RaisePropertyChanged(nameof(SyncWorkItem));
    }

    public void RetryClick()
    {
        if (SyncWorkItem != null)
        {
            Presenter.OnRetryItem.Start(SyncWorkItem.Value);
        }
    }

    public void SkipClick()
    {
        if (SyncWorkItem != null)
        {
            Presenter.OnSkipItem.Start(SyncWorkItem.Value);
        }
    }
}
