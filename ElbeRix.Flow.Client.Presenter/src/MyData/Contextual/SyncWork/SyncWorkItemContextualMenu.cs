/*
 * A menu for one sync work item. Its presenter can retry or skip the item, and the view is given
 * the item with a read-only list of entries that carry only text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;

public interface ISyncWorkItemContextualMenuPresenter : IViewPresenter<ISyncWorkItemContextualMenuView>
{
    PresenterAction<SyncWorkItem> OnRetryItem { get; }
    PresenterAction<SyncWorkItem> OnSkipItem { get; }
}

public interface ISyncWorkItemContextualMenuView
{
    void Initialize(SyncWorkItem syncWorkItem, IReadOnlyList<SyncWorkContextualMenuItem> menuItems);
}
