/*
 * Renders one local data resource row and keeps its status text and CSS classes in step with the
 * bound view model's download status. It also drives the row's context menu. Each time parameters
 * are set, the component moves its ContextualOpened subscription to the current view model, closes
 * the menu once the resource is Required or Downloading, and recomputes the status text. The
 * menu's content view model does not come from the open call; it arrives later through the
 * ContextualOpened event and is cleared again whenever the menu closes.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.MyData.LocalData;

#nullable disable
public partial class LocalDataResource : IDisposable
{
    /// <summary>
    /// Holds menu content only between a ContextualOpened event and the menu closing; No means
    /// there is nothing to show.
    /// </summary>
    private IMaybe<LocalDataResourceContextualMenuViewModel> _localDataResourceContextualMenuViewModel = Actually.No<LocalDataResourceContextualMenuViewModel>();
    MudMenu _contextMenu;

    [Parameter, EditorRequired]
    public LocalDataResourceViewModel LocalDataResourceViewModel { get; set; }

    private string _localDataResourceStatusDescription = string.Empty;
    private LocalDataResourceViewModel _subscribedResourceViewModel;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Resubscribes only when a different instance is passed, so re-rendering with the same
        // view model does not attach the handler a second time.
        if (!ReferenceEquals(_subscribedResourceViewModel, LocalDataResourceViewModel))
        {
            _subscribedResourceViewModel?.ContextualOpened -= OnContextualMenuOpened;
            _subscribedResourceViewModel = LocalDataResourceViewModel;
            _subscribedResourceViewModel.ContextualOpened += OnContextualMenuOpened;
        }
        if (ShouldCloseContextualMenu(LocalDataResourceViewModel.Status))
        {
            await CloseContextualMenu();
        }
        SetLocalDataResourceStatusDescription(LocalDataResourceViewModel.Status);
    }

    private async Task OpenContextualMenu()
    {
        // The content is not set here; it comes back through the ContextualOpened event handled in
        // OnContextualMenuOpened.
        LocalDataResourceViewModel.ContextClick();
        if (_contextMenu is not null)
        {
            await _contextMenu.OpenMenuAsync(EventArgs.Empty);
        }
    }

    private async Task CloseContextualMenu()
    {
        // Clearing before the menu closes means stale content is never shown if the same row's
        // menu is reopened.
        _localDataResourceContextualMenuViewModel = Actually.No<LocalDataResourceContextualMenuViewModel>();
        if (_contextMenu is not null)
        {
            await _contextMenu.CloseMenuAsync();
        }
    }

    private Task OnContextualMenuOpenChanged(bool isOpen)
    {
        if (!isOpen)
        {
            _localDataResourceContextualMenuViewModel = Actually.No<LocalDataResourceContextualMenuViewModel>();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The event may be raised outside the renderer's context, so the field update and the
    /// re-render are marshalled through InvokeAsync.
    /// </summary>
    private async void OnContextualMenuOpened(object _, LocalDataContextualMenuOpenEventArgs e)
        => await InvokeAsync(() =>
        {
            _localDataResourceContextualMenuViewModel = e.ViewModel.ToSome();
            StateHasChanged();
        });

    /// <summary>
    /// The or-pattern binds first: true when the status is Required or Downloading and the menu
    /// reference has been captured.
    /// </summary>
    private bool ShouldCloseContextualMenu(DownloadStatus status)
        => status is DownloadStatus.Required or DownloadStatus.Downloading && _contextMenu is not null;

    /// <summary>
    /// Example: DataFailure yields the two base classes plus localDataResourceFailed; any other
    /// status leaves an empty trailing slot instead.
    /// </summary>
    private static string GetLocalDataResourceTitleClass(DownloadStatus status)
        => $@"textOverflowStyleOneRow localDataResourceTitle {(status == DownloadStatus.DataFailure ? @"localDataResourceFailed" : string.Empty)}";

    /// <summary>
    /// Unlike the title, the status line is also marked failed for Expired.
    /// </summary>
    private static string GetLocalDataResourceStatusClass(DownloadStatus status)
        => $@"textOverflowStyleOneRow localDataResourceStatus {(status is DownloadStatus.DataFailure or DownloadStatus.Expired ? @"localDataResourceFailed" : string.Empty)}";

    private void SetLocalDataResourceStatusDescription(DownloadStatus status)
    {
        // Available fills the Expires format with the view model's formatted expiration time;
        // Required and any status not listed fall through to DownloadRequired.
        _localDataResourceStatusDescription = status switch
        {
            DownloadStatus.Downloading => MyDataViewStrings.Strings.Downloading,
            DownloadStatus.Available => $"{string.Format(MyDataViewStrings.Strings.Expires, $"{LocalDataResourceViewModel.GetFormattedExpirationTime()}")}",
            DownloadStatus.DataFailure => MyDataViewStrings.Strings.UnresolvedErrors,
            DownloadStatus.Expired => MyDataViewStrings.Strings.Expired,
            _ => MyDataViewStrings.Strings.DownloadRequired
        };
    }

    [Inject]
    private SingleTranslationResolver<IMyDataStrings> MyDataViewStrings { get; set; }

    [Inject]
    private IIconSvgHelper IconSvgHelper { get; set; }

    public void Dispose()
    {
        // Detaches from whichever view model was last subscribed; does nothing if none was ever
        // set.
        _subscribedResourceViewModel?.ContextualOpened -= OnContextualMenuOpened;
    }
}
