/*
 * Shows the local data resources of one application and tracks whether all of them are ready to
 * use, re-rendering only when that readiness flips. The view model is built once from a presenter
 * that ViewInjector supplies for ApplicationWithLocalDataId. Its PropertyChanged event triggers
 * re-renders, and its preload-start event triggers a readiness check. Readiness is also recomputed
 * after parameters are set and after each render except the first.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;

namespace Client.Web.Component.Shared.Pages.Home.MyData.LocalData;

#nullable disable
public partial class LocalDataResourceView : PresenterViewComponentBase<LocalDataContentViewModel,
    ILocalDataContentView,
    ILocalDataContentViewPresenter>
{
    [Parameter, EditorRequired] 
    public AppId ApplicationWithLocalDataId { get; set; }

    private bool _isApplicationReadyToUse = false;

    [Inject]
    private SingleTranslationResolver<IMyDataStrings> MyDataViewStrings { get; set; }

    [Inject]
    private IIconSvgHelper IconSvgHelper { get; set; }

    [Inject]
    private IViewInjector ViewInjector { get; set; }

    protected override LocalDataContentViewModel ResolveViewModel()
    {
        var viewModel = new LocalDataContentViewModel(ViewInjector.OfflineDataContentViewPresenter(ApplicationWithLocalDataId), MyDataViewStrings);
        // Both handlers attached here are removed in Dispose.
        viewModel.PropertyChanged += StateChanged;
        viewModel.OnStartDownloadingPreloadData += DownloadingPreloadData;
        return viewModel;
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        UpdateLocalDataBadge();
    }

    private void DownloadingPreloadData(object sender, ElbeRix.Flow.Client.Presenter.LocalDataResource e)
    {
        UpdateLocalDataBadge();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender)
        {
            UpdateLocalDataBadge();
        }

        await base.OnAfterRenderAsync(firstRender);
    } 

    public void UpdateLocalDataBadge()
    {
        // With no resources, the flag keeps its previous value.
        if (ComponentViewModel.LocalData.Count == 0)
        {
            return;
        }
        var groupedByStatus = ComponentViewModel.LocalData.GroupBy(i => i.Status).ToDictionary(g => g.Key, g => g.Count());
        var isDownloadingAny = groupedByStatus.GetValueOrDefault(DownloadStatus.Downloading) > 0;
        var isStartedDownloadAny = groupedByStatus.GetValueOrDefault(DownloadStatus.DataFailure) > 0;
        var isRequiredAny = groupedByStatus.GetValueOrDefault(DownloadStatus.Required) > 0;
        var isExpiredAny = groupedByStatus.GetValueOrDefault(DownloadStatus.Expired) > 0;
        // Ready only when no resource is Downloading, Required, DataFailure or Expired; for
        // example, statuses Available and Downloading give false, while two Available give true.
        var isApplicationReadyToUse = !(isDownloadingAny || isRequiredAny || isStartedDownloadAny || isExpiredAny);

        // This guard keeps OnAfterRenderAsync from looping: StateHasChanged runs only when the
        // flag changes, so the following after-render finds it equal and returns.
        if (_isApplicationReadyToUse == isApplicationReadyToUse)
        {
            return;
        }
        _isApplicationReadyToUse = isApplicationReadyToUse;
        StateHasChanged();
    }

    private void DownloadAllPreloadData() => ComponentViewModel.DownloadAllResources();

    /// <summary>
    /// Marshals the re-render onto the renderer's context, since PropertyChanged may be raised
    /// elsewhere.
    /// </summary>
    private async void StateChanged(object _, EventArgs __) => await InvokeAsync(StateHasChanged);

    public override void Dispose()
    {
        base.Dispose();
        ComponentViewModel.PropertyChanged -= StateChanged;
        ComponentViewModel.OnStartDownloadingPreloadData -= DownloadingPreloadData;
    }
}
