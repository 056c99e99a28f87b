using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// The queued items of one execution: listed as the view enrols, updated as they change, each with
/// a menu to retry or skip it. A failed retry or skip shows its message.
/// </summary>
public class SyncWorkContentViewPresenter : ISyncWorkContentViewPresenter
{
    private readonly EnrolledView<ISyncWorkContentView> _view;

    public SyncWorkContentViewPresenter(
        ISyncWorkContentViewQuerist querist,
        ISyncWorkContentViewMutator mutator,
        IUIThreadRunner uiThreadRunner,
        ITranslatedStringsResolver translatedStringsResolver,
        IDialogViewer dialogViewer,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<ISyncWorkContentView>(uiThreadRunner);
        var errorDispatcher = new ErrorDispatcher(new ErrorMessageConsequenceHandler(dialogViewer), new NullConsequenceHandler<LoggedOutConsequence>());
        // The view shows no busyness of its own; the items' statuses show the progress.
        var noMask = _view.LoadMask((_, _) => { });
        OnInitialize = presenterActionFactory.Create(noMask, errorDispatcher, async () =>
        {
            var (appTitle, items) = await querist.GetSyncWork();
            await _view.Show(view => view.Initialize(appTitle, items));
        });
        var onRetryItem = presenterActionFactory.Create<SyncWorkItem>(noMask, errorDispatcher, mutator.Retry);
        var onSkipItem = presenterActionFactory.Create<SyncWorkItem>(noMask, errorDispatcher, mutator.Skip);
        OnOpenContextualMenu = presenterActionFactory.Create<SyncWorkItem>(item =>
        {
            var strings = translatedStringsResolver.Resolve<ISyncWorkContextualMenuStrings>();
            var menu = new SyncWorkItemContextualMenuPresenter(item,
                [new SyncWorkContextualMenuItem(strings.RetrySync), new SyncWorkContextualMenuItem(strings.SkipItem)],
                onRetryItem, onSkipItem, uiThreadRunner);
            return _view.Show(view => view.OpenContextualMenu(menu));
        });
        querist.SubscribeItemChanges(item => _view.Show(view => view.UpdateSyncWorkItemStatus(item)));
    }

    /// <summary>
    /// Lists the items; started as a view enrols.
    /// </summary>
    public PresenterAction OnInitialize { get; }

    public PresenterAction<SyncWorkItem> OnOpenContextualMenu { get; }

    public Unenroller Enrol(ISyncWorkContentView view)
    {
        var unenroller = _view.Enrol(view, _ => { });
        OnInitialize.Start();
        return unenroller;
    }
}

/// <summary>
/// The menu of one queued item: retry it or skip it.
/// </summary>
public class SyncWorkItemContextualMenuPresenter(
    SyncWorkItem item,
    IReadOnlyList<SyncWorkContextualMenuItem> menuItems,
    PresenterAction<SyncWorkItem> onRetryItem,
    PresenterAction<SyncWorkItem> onSkipItem,
    IUIThreadRunner uiThreadRunner) : ISyncWorkItemContextualMenuPresenter
{
    private readonly EnrolledView<ISyncWorkItemContextualMenuView> _view = new(uiThreadRunner);

    public PresenterAction<SyncWorkItem> OnRetryItem { get; } = onRetryItem;

    public PresenterAction<SyncWorkItem> OnSkipItem { get; } = onSkipItem;

    public Unenroller Enrol(ISyncWorkItemContextualMenuView view) => _view.Enrol(view, v => v.Initialize(item, menuItems));
}
