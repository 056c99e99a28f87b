using System.Diagnostics;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// The list of queued work: the view initializes, then asks for the list (in its load mask); every
/// change of a group updates its row.
/// </summary>
public class SyncWorkViewPresenter : ISyncWorkViewPresenter
{
    private readonly EnrolledView<ISyncWorkView> _view;

    public SyncWorkViewPresenter(SyncWorkViewBridge bridge, IUIThreadRunner uiThreadRunner)
    {
        _view = new EnrolledView<ISyncWorkView>(uiThreadRunner);
        // 011 gives this presenter no action factory: a failed read leaves the list as it was and
        // is traced, as the framework does with work nobody awaits.
        OnInitialize = new PresenterAction(() => _view.Show(view => view.Initialize()), Traced);
        OnStarted = new PresenterAction(async () =>
        {
            var syncWork = await Task.Run(bridge.GetSyncWork);
            await _view.Show(view => view.Started(syncWork));
        }, Traced);
        bridge.SubscribeGroupChanges(group => _view.Show(view => view.UpdateSyncWorkGroupStatus(group)));
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction OnStarted { get; }

    public Unenroller Enrol(ISyncWorkView view) => _view.Enrol(view, _ => { });

    private static void Traced(Exception exception) => Trace.TraceError(exception.ToString());
}
