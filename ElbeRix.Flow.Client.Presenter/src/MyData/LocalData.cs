/*
 * Two view pairs for local data. One lists the apps that have local data; the other shows one
 * app's resources, with actions to download one resource or all of them and to open a resource's
 * menu.
 */
using System.Collections.Immutable;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Home.Applications.LocalData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;

namespace ElbeRix.Flow.Client.Presenter.MyData;

public interface ILocalDataViewPresenter : IViewPresenter<ILocalDataView>
{
    PresenterAction OnStartDownloadingLocalDataResources { get; }
}

public interface ILocalDataView
{
    void Initialize(List<AppWithLocalData> apps);
    void UpdateItem(AppWithLocalData app);
    void UpdateItems(List<AppWithLocalData> apps);
}

public interface ILocalDataContentViewPresenter : IViewPresenter<ILocalDataContentView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction<LocalDataResource> OnDownloadLocalDataResource { get; }
    PresenterAction OnDownloadAllLocalDataResources { get; }
    PresenterAction<LocalDataResource> OnOpenContextualMenu { get; }
}

public interface ILocalDataContentView
{
    /// <summary>
    /// Gets the app's title and its resources as an immutable list. UpdateItem and UpdateItems
    /// later pass one resource or many again.
    /// </summary>
    void Initialize(string appTitle, ImmutableList<LocalDataResource> preloadData);
    void UpdateItem(LocalDataResource resource);
    void UpdateItems(ImmutableList<LocalDataResource> localDataResource);
    void OpenContextualMenu(LocalDataResourceContextualMenu menu);
    /// <summary>
    /// True while busy, false once done.
    /// </summary>
    void SetBusyness(bool status);
}
