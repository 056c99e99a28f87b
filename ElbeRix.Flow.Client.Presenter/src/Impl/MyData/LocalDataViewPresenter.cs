using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

/// <summary>
/// The apps with local data: listed as a view enrols, an app's row updated as a download of its data
/// starts or ends, all rows again when data expires; download everything.
/// </summary>
public class LocalDataViewPresenter : ILocalDataViewPresenter
{
    private readonly EnrolledView<ILocalDataView> _view;

    public LocalDataViewPresenter(
        ILocalDataViewQuerist querist,
        ILocalDataViewMutator mutator,
        IUIThreadRunner uiThreadRunner,
        PreloadReferenceChangeListener preloadReferenceChangeListener,
        IPreloadExpirationCheckScheduler preloadExpirationCheckScheduler,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<ILocalDataView>(uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(async () =>
        {
            var apps = await Task.Run(querist.GetApps);
            await _view.Show(view => view.Initialize(apps));
        });
        OnStartDownloadingLocalDataResources = presenterActionFactory.Create(() => Task.Run(mutator.DownloadAll));
        var onReferenceChanged = presenterActionFactory.Create<PreloadReference>(async reference =>
        {
            var apps = await querist.GetAppsOf(reference);
            await _view.Show(view => apps.ForEach(view.UpdateItem));
        });
        var onExpired = presenterActionFactory.Create(async () =>
        {
            var apps = await querist.GetApps();
            await _view.Show(view => view.UpdateItems(apps));
        });
        preloadReferenceChangeListener.Subscribe(onReferenceChanged.Start);
        preloadExpirationCheckScheduler.PreloadExpired += (_, _) => onExpired.Start();
    }

    /// <summary>
    /// Lists the apps; started as a view enrols.
    /// </summary>
    public PresenterAction OnInitialize { get; }

    public PresenterAction OnStartDownloadingLocalDataResources { get; }

    public Unenroller Enrol(ILocalDataView view)
    {
        var unenroller = _view.Enrol(view, _ => { });
        OnInitialize.Start();
        return unenroller;
    }
}
