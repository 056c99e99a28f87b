/*
 * Presenter and view contracts for the list of queued sync work. The main view gets one list that
 * mixes day headings with execution groups, then status updates per group. The content view gets
 * the app title and items, then item updates, and opens a contextual menu for an item.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.MyData;

public interface ISyncWorkViewPresenter : IViewPresenter<ISyncWorkView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
}

public interface ISyncWorkView
{
    void Initialize();
    /// <summary>
    /// Each entry is either a SyncWorkCategory day heading or the SyncWorkGroupInfo of one
    /// execution.
    /// </summary>
    void Started(List<IEither<SyncWorkCategory, SyncWorkGroupInfo>> items);
    void UpdateSyncWorkGroupStatus(SyncWorkGroupInfo groupInfo);
}

public interface ISyncWorkContentViewPresenter : IViewPresenter<ISyncWorkContentView>
{
    PresenterAction<SyncWorkItem> OnOpenContextualMenu { get; }
}

public interface ISyncWorkContentView
{
    void Initialize(string appTitle, ImmutableList<SyncWorkItem> items);
    void UpdateSyncWorkItemStatus(SyncWorkItem item);
    void OpenContextualMenu(ISyncWorkItemContextualMenuPresenter presenter);
}
