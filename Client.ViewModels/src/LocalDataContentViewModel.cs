/*
 * Backs the local-data content screen for one application. It holds an immutable list of resource
 * view models, each built with callbacks into the presenter, and updates it from presenter calls.
 * A single resource is replaced at the same index, or the whole list is rebuilt. A contextual menu
 * opens in two steps: an item's context click starts the presenter, and the presenter's reply,
 * OpenContextualMenu, is routed back to the matching item.
 */
using System.Collections.Immutable;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home.Applications.LocalData;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;

namespace Client.ViewModels;

public class LocalDataContentViewModel : ViewPresenterModel<ILocalDataContentView, ILocalDataContentViewPresenter>, ILocalDataContentView
{
    private string? _applicationTitle;
    private ImmutableList<LocalDataResourceViewModel> _localData = [];

    public LocalDataContentViewModel(
        ILocalDataContentViewPresenter presenter,
        SingleTranslationResolver<IMyDataStrings> stringsResolver
    ) : base(presenter, () => presenter.OnInitialize.Start())
    {
        OfflineStrings = stringsResolver;
    }

    public SingleTranslationResolver<IMyDataStrings> OfflineStrings { get; }

    public void DownloadAllResources()
    {
        Presenter.OnDownloadAllLocalDataResources.Start();
    }

    public event EventHandler<LocalDataResource>? OnStartDownloadingPreloadData;

    public string? ApplicationTitle
    {
        get => _applicationTitle;
        set
        {
            if (_applicationTitle == value)
            {
                return;
            }

            _applicationTitle = value;
            RaisePropertyChanged(nameof(ApplicationTitle));
        }
    }

    /// <summary>
    /// The setter always notifies, even for the same list, because every update assigns a new
    /// immutable list.
    /// </summary>
    public ImmutableList<LocalDataResourceViewModel> LocalData
    {
        get => _localData;
        set
        {
            _localData = value;
            RaisePropertyChanged(nameof(LocalData));
        }
    }

    public void Initialize(string appTitle, ImmutableList<LocalDataResource> preloadData)
    {
        ApplicationTitle = appTitle;
        UpdateItems(preloadData);
    }

    /// <summary>
    /// Does nothing when the list is empty or no item has the resource's PreloadReference. A match
    /// is replaced by a new view model, so view code subscribed to the old item's ContextualOpened
    /// is not carried over.
    /// </summary>
    public void UpdateItem(LocalDataResource resource)
    {
        if (LocalData.Count == 0)
        {
            return;
        }

        var item = ToViewModel(resource);

        var index = LocalData.FindIndex(i => i.PreloadReference == item.PreloadReference);

        if (index < 0)
        {
            return;
        }

        LocalData = LocalData.SetItem(index, item);
    }

    public void UpdateItems(ImmutableList<LocalDataResource> localDataResource)
    {
        LocalData = localDataResource.Select(ToViewModel).ToImmutableList();
    }

    public void OpenContextualMenu(LocalDataResourceContextualMenu menu)
    {
        // Matches by PreloadReference; if no item matches, the menu is dropped silently.
        var resource = LocalData.FirstOrDefault(resource => resource.PreloadReference == menu.PreloadReference);
        resource?.OpenContextualMenu(menu.Presenter);
    }

    public void SetBusyness(bool status)
    {
        SetLoadMaskBusyness(status);
    }

    /// <summary>
    /// The callbacks capture this resource. A click starts its download and then raises
    /// OnStartDownloadingPreloadData; a context click asks the presenter to open its menu.
    /// </summary>
    private LocalDataResourceViewModel ToViewModel(LocalDataResource localDataResource)
    {
        return new LocalDataResourceViewModel(
            localDataResource,
            () =>
            {
                Presenter.OnDownloadLocalDataResource.Start(localDataResource);
                OnStartDownloadingPreloadData?.Invoke(this, localDataResource);
            },
            () => { Presenter.OnOpenContextualMenu.Start(localDataResource); }
        );
    }
}
