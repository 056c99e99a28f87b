/*
 * Presents the preloaded resources of one app. Initializing loads every row on the thread pool
 * under the view's load mask. Downloads also run on the thread pool and do not update the view
 * themselves. The rows change through the reference change listener, which re-reads one resource,
 * and through the expiration scheduler, which re-reads them all. The contextual menu is handed the
 * same download action, so a download from the menu runs like one started from its row.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// The preloaded resources of one app: listed (in the view's load mask) as the view initializes, a
/// resource's row updated as its download starts or ends, all rows again when data expires; download
/// one (from its row or its menu) or all.
/// </summary>
public class LocalDataContentViewPresenter : ILocalDataContentViewPresenter
{
    private readonly EnrolledView<ILocalDataContentView> _view;

    public LocalDataContentViewPresenter(
        ILocalDataContentViewQuerist querist,
        ILocalDataContentViewMutator mutator,
        IUIThreadRunner uiThreadRunner,
        PreloadReferenceChangeListener preloadReferenceChangeListener,
        ITranslatedStringsResolver translatedStringsResolver,
        IPreloadExpirationCheckScheduler preloadExpirationCheckScheduler,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<ILocalDataContentView>(uiThreadRunner);
        var loadMask = _view.LoadMask((view, busy) => view.SetBusyness(busy));
        // The mask is shown and hidden here, with the hide in finally, so a failed load does not
        // leave the view busy.
        OnInitialize = presenterActionFactory.Create(async () =>
        {
            loadMask.Show();
            try
            {
                // Reading runs on the thread pool, so the caller's thread is not held while
                // resources are read.
                var (appTitle, resources) = await Task.Run(querist.GetResources);
                await _view.Show(view => view.Initialize(appTitle, resources));
            }
            finally
            {
                loadMask.Hide();
            }
        });
        // A download's progress and failure show in its resource's status.
        OnDownloadLocalDataResource = presenterActionFactory.Create<LocalDataResource>(resource => Task.Run(() => mutator.Download(resource.PreloadReference)));
        OnDownloadAllLocalDataResources = presenterActionFactory.Create(() => Task.Run(mutator.DownloadAll));
        OnOpenContextualMenu = presenterActionFactory.Create<LocalDataResource>(resource =>
        {
            var menu = new LocalDataResourceContextualMenuPresenter(resource,
                [new LocalDataResourceContextualMenuItem(translatedStringsResolver.Resolve<ILocalDataResourceContextualMenuStrings>().Download)],
                OnDownloadLocalDataResource, uiThreadRunner);
            return _view.Show(view => view.OpenContextualMenu(new LocalDataResourceContextualMenu(resource.PreloadReference, menu)));
        });
        // Only the changed resource is re-read. A reference of another app, or one no longer
        // preloaded, yields nothing and leaves the view as it is.
        var onReferenceChanged = presenterActionFactory.Create<PreloadReference>(async reference =>
        {
            var resource = await querist.GetResource(reference);
            await _view.Show(view => resource.IfSome(view.UpdateItem));
        });
        // Expiry can change the status of any row, so all rows are re-read; the title is
        // discarded.
        var onExpired = presenterActionFactory.Create(async () =>
        {
            var (_, resources) = await querist.GetResources();
            await _view.Show(view => view.UpdateItems(resources));
        });
        // Both listeners only start their actions; the view changes when each action completes.
        preloadReferenceChangeListener.Subscribe(onReferenceChanged.Start);
        preloadExpirationCheckScheduler.PreloadExpired += (_, _) => onExpired.Start();
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction<LocalDataResource> OnDownloadLocalDataResource { get; }

    public PresenterAction OnDownloadAllLocalDataResources { get; }

    public PresenterAction<LocalDataResource> OnOpenContextualMenu { get; }

    /// <summary>
    /// Enrolling adds nothing; the rows come from OnInitialize.
    /// </summary>
    public Unenroller Enrol(ILocalDataContentView view) => _view.Enrol(view, _ => { });
}

/// <summary>
/// The menu of one preloaded resource: download it.
/// </summary>
public class LocalDataResourceContextualMenuPresenter(
    LocalDataResource resource,
    List<LocalDataResourceContextualMenuItem> menuItems,
    PresenterAction<LocalDataResource> onStartDownloadPreloadData,
    IUIThreadRunner uiThreadRunner) : ILocalDataResourceContextualMenuPresenter
{
    /// <summary>
    /// The menu's download is the content presenter's row download action, passed in through the
    /// constructor.
    /// </summary>
    private readonly EnrolledView<ILocalDataResourceContextualMenuView> _view = new(uiThreadRunner);

    public PresenterAction<LocalDataResource> OnStartDownloadPreloadData { get; } = onStartDownloadPreloadData;

    /// <summary>
    /// The menu view is initialized with the resource and its items as soon as it enrols.
    /// </summary>
    public Unenroller Enrol(ILocalDataResourceContextualMenuView view) => _view.Enrol(view, v => v.Initialize(resource, menuItems));
}
