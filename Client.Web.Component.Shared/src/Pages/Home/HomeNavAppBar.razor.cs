/*
 * Code-behind for the home navigation app bar, which keeps the bar in step with shared view-model
 * state. On init it subscribes to HomeViewModel property changes and translation changes, and
 * Dispose removes both handlers. Each event re-renders through InvokeAsync(StateHasChanged).
 * Logo-related changes are also published through _receiver. Small helpers map state to CSS class
 * names and open dialogs through DialogService.
 */
using System.ComponentModel;
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Pages.Home.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Pages.Home;

using ElbeRix.Framework.Util;

public partial class HomeNavAppBar : IDisposable
{
    [Parameter] public SearchViewModel? SearchViewModel { get; set; }

    [Parameter][EditorRequired] public HomeViewModel HomeViewModel { get; set; } = null!;
    [Parameter][EditorRequired] public HomeNavControllerViewModel HomeNavViewModel { get; set; } = null!;

    [Parameter] public EventCallback<ApplicationPackageId> OnApplicationPackageSelected { get; set; }
    [Parameter] public EventCallback OnRefreshItems { get; set; }
    [Parameter] public EventCallback<Action> OnReloadPackages { get; set; }

    [Inject] private SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private Misc.IHomeViewCardFocusState CardFocusState { get; set; } = null!;

    private string _orgShortName = string.Empty;
    private ApplicationSearchField _applicationSearchField = null!;
    private readonly Receiver _receiver = new();

    private bool _searchFieldOpen;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Takes the first character of FullEnvironmentName in upper case, so "dev" gives "D". For
        // an empty name FirstOrDefault yields '\0', so the result is a one-character string, not
        // an empty one.
        _orgShortName = HomeNavViewModel.FullEnvironmentName.FirstOrDefault().ToString().ToUpper();
    }

    protected override async Task OnInitializedAsync()
    {
        // Both subscriptions are paired with removals in Dispose, so the component is not kept
        // alive or re-rendered after disposal.
        HomeViewModel.PropertyChanged += OnStateChanged;
        HomeViewModel.HomeViewStrings.OnTranslationChange += OnTranslationChange;
        await base.OnInitializedAsync();
    }

    private void OnTranslationChange(object? sender, EventArgs e)
    {
        // The event can arrive outside the renderer's context, so the render is queued with
        // InvokeAsync. The returned task goes to CatchAndLog instead of being awaited.
        InvokeAsync(StateHasChanged).CatchAndLog();
    }

    public void Dispose()
    {
        HomeViewModel.PropertyChanged -= OnStateChanged;
        HomeViewModel.HomeViewStrings.OnTranslationChange -= OnTranslationChange;
    }

    /// <summary>
    /// Every property change re-renders. Only the two organization-logo properties also call
    /// _receiver.Publish.
    /// </summary>
    private async void OnStateChanged(object? b, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(HomeViewModel.OrganizationLogoSource) ||
            e.PropertyName == nameof(HomeViewModel.IsOrganizationLogoLoading))
        {
            _receiver.Publish();
        }

        await InvokeAsync(StateHasChanged);
    }

    private async Task OpenMyDataDialog()
    {
        var options = new DialogOptions { CloseButton = true };
        // The dialog has an empty title and only a close button.
        await DialogService.ShowAsync<MyDataDialog>(string.Empty, options);
    }

    private static string ApplicationPackageSearchFieldClass(bool isSearchFieldOpen)
    {
        return isSearchFieldOpen ? "appBarSearchFieldOpened" : "appBarSearchFieldClosed";
    }

    private string GetMyDataBadgeClass()
    {
        return $"myDataBadge myDataBadge{ResolveBadgeColor()}";
    }

    /// <summary>
    /// Flags are checked in priority order: Error, then Warning, then Pending. For example,
    /// Warning|Pending gives "Warning", and the class becomes "myDataBadge myDataBadgeWarning".
    /// With none of these flags set, the suffix is empty.
    /// </summary>
    private string ResolveBadgeColor()
    {
        var status = HomeNavViewModel.MyDataStatus;

        if (status.HasFlag(MyDataStatus.Error))
        {
            return "Error";
        }

        if (status.HasFlag(MyDataStatus.Warning))
        {
            return "Warning";
        }

        if (status.HasFlag(MyDataStatus.Pending))
        {
            return "Pending";
        }

        return string.Empty;
    }

    private void OnSearchFieldOpen(bool searchFieldOpen)
    {
        _searchFieldOpen = searchFieldOpen;
    }

    public void OpenSearchField()
    {
        // Focusing is skipped while the search field reference is null. Card focus still resets to
        // index 0 and the bar re-renders.
        _applicationSearchField?.FocusSearchField();
        CardFocusState.ChangeCardFocus(0);
        StateHasChanged();
    }

    private void ReloadPackages()
    {
        HomeViewModel.Reload();
    }

    private bool IsLoading()
    {
        return HomeViewModel.IsOrganizationLogoLoading;
    }

    private void OpenSettings()
    {
        var options = new DialogOptions { CloseButton = true };
        DialogService.ShowAsync<SettingsDialog>(string.Empty, options);
    }
}
