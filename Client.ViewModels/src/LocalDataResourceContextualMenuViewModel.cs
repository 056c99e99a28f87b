/*
 * Backs the contextual menu of one local-data resource. The base gets Fun.Nop, so creating it
 * starts no presenter call. Initialize fills the resource and its menu items, and Click starts the
 * download and then closes the menu.
 */
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;

namespace Client.ViewModels;

public class LocalDataResourceContextualMenuViewModel(ILocalDataResourceContextualMenuPresenter presenter)
    : ViewPresenterModel<ILocalDataResourceContextualMenuView, ILocalDataResourceContextualMenuPresenter>(presenter, Fun.Nop), ILocalDataResourceContextualMenuView
{
    public event EventHandler? OnCloseContextMenu;

    public LocalDataResource? LocalDataResource { get; private set; }

    public IReadOnlyList<LocalDataResourceContextualMenuItem>? MenuItems { get; private set; }

    public void Initialize(LocalDataResource localDataResource, List<LocalDataResourceContextualMenuItem> menuItems)
    {
        LocalDataResource = localDataResource;
        MenuItems = menuItems;
        // An empty name refreshes every binding, so both properties update at once.
        RaisePropertyChanged(string.Empty);
    }

    public void Click()
    {
        // Without a resource from Initialize nothing is downloaded, but OnCloseContextMenu still
        // fires below so the menu closes.
        if (LocalDataResource is { } localDataResource)
        {
            Presenter.OnStartDownloadPreloadData.Start(localDataResource);
        }

        OnCloseContextMenu?.Invoke(this, EventArgs.Empty);
    }
}
