/*
 * A menu for one local data resource. Its presenter offers starting that resource's download, and
 * the view gets the resource together with items that carry only text.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;

public interface ILocalDataResourceContextualMenuPresenter : IViewPresenter<ILocalDataResourceContextualMenuView>
{
    PresenterAction<LocalDataResource> OnStartDownloadPreloadData { get; }
}

public interface ILocalDataResourceContextualMenuView
{
    void Initialize(LocalDataResource localDataResource, List<LocalDataResourceContextualMenuItem> menuItems);
}
