/*
 * Hosts a global search box that queries a SearchViewModel and turns the picked result into an app
 * start, a package selection or an inbox dialog. Typed text goes through Search, which calls the
 * view model and waits for its next SearchResults change, and OnValueChange routes the chosen
 * result by its kind. View model events such as execution start, inbox transition, contextual menu
 * opening and item refresh are subscribed on initialization, marshalled onto the component's
 * dispatcher, and detached again in DisposeAsync. A window size subscription opens or collapses
 * the field on extra small screens.
 */
using System.ComponentModel;
using System.Threading;
using Client.Core;
using Client.ViewModels;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Services;
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Search;
using Client.Glossary;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Misc;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Pages.Home.Components;

using ElbeRix.Framework.Util;

public partial class ApplicationSearchField : ComponentBase, IAsyncDisposable
{
    private MudAutocomplete<SearchResult> _globalSearchField = null!;

    private SearchResult _searchResult = null!;
    private const int NumberOfResultItems = 20;
    /// <summary>
    /// Incremented by each Search call, so an older call can tell that a newer one has started and
    /// drop its own results.
    /// </summary>
    private long _searchRequestVersion;
    /// <summary>
    /// Set when the field is toggled open and consumed once in OnAfterRender.
    /// </summary>
    private bool _shouldFocusSearchField;

    private bool _searchFieldOpen;
    /// <summary>
    /// Drives ApplicationSearchFieldStyle: while true, the result list gets the hide class instead
    /// of the show class.
    /// </summary>
    private bool _contextualMenuOpen;
    private bool _hasDarkDataTheme;

    [Parameter]
    public string SearchButtonClass { get; set; } = string.Empty;

    [Parameter]
    public string SearchFieldAnimation { get; set; } = DefaultSearchFieldAnimation;

    [Parameter]
    public EventCallback<bool> OnSearchFieldOpen { get; set; }

    [Parameter]
    public EventCallback<ApplicationPackageId> OnApplicationPackageSelected { get; set; }

    [Parameter]
    public EventCallback RefreshItems { get; set; }

    [Parameter]
    public Action OnSearchTextChange { get; set; } = null!;

    [Parameter]
    public SearchViewModel? SearchViewModel { get; set; }

    [Parameter]
    public ApplicationPackageId? ApplicationPackageId { get; set; }

    [Inject]
    private ScrollLockService ScrollLock { get; set; } = null!;

    [Inject]
    private SingleTranslationResolver<ISearchViewStrings> SearchViewStrings { get; set; } = null!;

    [Inject]
    private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;

    [Inject]
    private IThemeManager ThemeManager { get; set; } = null!;

    [Inject]
    private INavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    [Inject]
    private IViewInjector ViewInjector { get; set; } = null!;

    [Inject]
    private WindowSizeManagerService SizeManager { get; set; } = null!;

    private const string DefaultSearchFieldAnimation = "searchTextFieldHide";

    private const string DefaultApplicationSearchFieldStyle = "globalSearchFieldList";

    private const string SearchAdornmentIcon = """<path d="M0 0h24v24H0z" fill="none"/><path d="M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z"/>""";

    private IMaybe<ContextualMenuViewModel> _contextMenuModel = Actually.No<ContextualMenuViewModel>();

    private string _searchText = string.Empty;

    private string SearchToggleIcon()
    {
        const string close = """<path d="M0 0h24v24H0V0z" fill="none"/><path d="M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z"/>""";
        const string open = """<path d="M0 0h24v24H0z" fill="none"/><path d="M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z"/>""";
        return _searchFieldOpen ? close : open;
    }

    protected override async Task OnInitializedAsync()
    {
        // Keeps the subscription token so that DisposeAsync can unsubscribe from the size manager.
        _token = SizeManager.Subscribe(OnSizeChange);

        if (SearchViewModel is not null)
        {
            // Every handler attached here is removed again in DisposeAsync, so any new
            // subscription needs a matching removal there.
            SearchViewModel.TransitionedToExecutionView += OnStartExecution;
            SearchViewModel.TransitionedToNavAppExecutionView += OnStartNavAppExecution;
            SearchViewModel.TransitionedToInboxView += OnOpenInboxView;
            SearchViewModel.PropertyChanged += OnPropertyChanged;
            SearchViewModel.ContextualOpened += OnContextualMenuOpened;
            SearchViewModel.RefreshedItems += OnRefreshItems;
            SearchViewModel.Enrol(SearchViewModel);
        }

        // The field starts open on every breakpoint except Xs, where it stays collapsed until
        // ToggleSearchField opens it.
        _searchFieldOpen = SizeManager.CurrentBreakpoint != Breakpoint.Xs;
        var darkMode = await ThemeScriptHelper.IsBrowserSetToDarkMode();
        _hasDarkDataTheme = darkMode;

        await base.OnInitializedAsync();
    }

    private async void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // InvokeAsync moves the re-render onto the component's dispatcher, because the view model
        // may raise the event from elsewhere.
        await InvokeAsync(StateHasChanged);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Focusing waits until after a render so that the calls reach the field's rendered state,
        // and the flag is cleared so it happens only once per opening.
        if (_shouldFocusSearchField)
        {
            _globalSearchField?.FocusAsync();
            _globalSearchField?.ToggleMenuAsync();
            _shouldFocusSearchField = false;
        }
    }

    private async Task<IEnumerable<SearchResult>> Search(string value, CancellationToken cancellationToken)
    {
        if (SearchViewModel is null)
        {
            return [];
        }

        // Taken before the search starts. For example, a call with version 1 that is still waiting
        // when a second call raises the counter to 2 gets an empty list, even though its
        // completion has a result.
        var requestVersion = ++_searchRequestVersion;
        // Continuations run asynchronously, so completing the task inside the PropertyChanged
        // handler does not resume this method within the view model's notification.
        var completion = new TaskCompletionSource<IReadOnlyCollection<SearchResult>>(TaskCreationOptions.RunContinuationsAsynchronously);
        void OnSearchResultsChanged(object? _, PropertyChangedEventArgs args)
        {
            // Any SearchResults change after subscribing completes the wait, including one caused
            // by a different call.
            if (args.PropertyName == nameof(SearchViewModel.SearchResults))
            {
                completion.TrySetResult(SearchViewModel.SearchResults);
            }
        }

        SearchViewModel.PropertyChanged += OnSearchResultsChanged;
        try
        {
            SearchViewModel.Search(value, ApplicationPackageId);
            await completion.Task.WaitAsync(cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            return [];
        }
        finally
        {
            // Runs on success, cancellation and error alike, so the temporary handler never
            // outlives this call.
            SearchViewModel.PropertyChanged -= OnSearchResultsChanged;
        }

        return requestVersion == _searchRequestVersion
            ? await completion.Task
            : [];
    }

    /// <summary>
    /// This method can be used to focus the search field. Call this on the instance of the method in your code. Do not call this method statically.
    /// </summary>
    public void FocusSearchField()
    {
        _globalSearchField?.FocusAsync();
        _globalSearchField?.ToggleMenuAsync();
        StateHasChanged();
    }

    /// <summary>
    /// A missing architecture type falls back to default(AppArchitectureType).
    /// </summary>
    private void ApplicationSelected(AppId appId, IMaybe<AppArchitectureType> appArchitectureType)
    {
        SearchViewModel?.StartApplication(
            new StartApplicationParameters(
                appId,
                appArchitectureType.Otherwise(default(AppArchitectureType))));

        ClearSearchField();
    }

    private void InboxSelected(AppId inboxId)
    {
        SearchViewModel?.OpenInbox(inboxId);
        ClearSearchField();
    }

    private void ClearSearchField()
    {
        if (_globalSearchField != null)
        {
            // Both calls are skipped when the autocomplete reference has not been assigned yet.
            _globalSearchField.ResetAsync();
            _globalSearchField.ClearAsync();
        }
    }

    private async void OnStartExecution(object? sender, TransitionedToExecutionViewEventArgs e)
    {
        // The start info is handed to the view injector before navigation, inside the same
        // dispatcher call.
        await InvokeAsync(() =>
        {
            ViewInjector.SetExecutionStartInfo(new ExecutionStartInfo(e.ExecutionId, e.InboxAppReference));
            NavigationManager.NavigateToExecution(e.ExecutionId);
        });
    }

    private async void OnStartNavAppExecution(object? sender, NavAppExecutionStartParameters startParameters)
    {
        await InvokeAsync(() =>
        {
            NavigationManager.NavigateToNavAppExecution(startParameters);
        });
    }

    private void OnOpenInboxView(object? sender, TransitionedToInboxViewEventArgs e)
    {
        InvokeAsync(() => OpenInbox(e.InboxTransition)).CatchAndLog(false);
    }

    private async Task OpenInbox(InboxTransition transition)
    {
        var dialogParameters = new DialogParameters
        {
            { nameof(InboxDialog.InboxTransition), transition }
        };
        var dialogOptions = new DialogOptions
        {
            CloseButton = false,
        };

        // The menu is toggled only after ShowAsync completes.
        await DialogService.ShowAsync<InboxDialog>(string.Empty, dialogParameters, dialogOptions);
        if (_globalSearchField != null)
        {
            await _globalSearchField.ToggleMenuAsync();
        }
    }

    private async void ApplicationPackageSelected(ApplicationPackageId id)
    {
        // The parent callback is awaited first, so the field is cleared only after the parent has
        // handled the package.
        await OnApplicationPackageSelected.InvokeAsync(id);
        ClearSearchField();
    }
    private void OnSizeChange(Breakpoint breakpoint)
    {
        // Only a switch to Xs while the field is open collapses it. Any other breakpoint, or Xs
        // while it is already collapsed, leaves the field open.
        if (breakpoint == Breakpoint.Xs && _searchFieldOpen)
        {
            _searchFieldOpen = false;
        }
        else
        {
            _searchFieldOpen = true;
            OnSearchFieldOpen.InvokeAsync(!_searchFieldOpen);
        }
        InvokeAsync(StateHasChanged);
    }
    private void OnValueChange(SearchResult searchResult)
    {
        // A null value is ignored. Otherwise the first matching result kind wins, in the order
        // app, package, inbox, and a result of none of these kinds does nothing.
        if (searchResult != null)
        {
            if (searchResult.TryGetAppSearchResult(out var appSearchResult))
            {
                ApplicationSelected(appSearchResult.ApplicationId,
                    appSearchResult.AppArchitectureType);
            }

            else if (searchResult.TryGetAppPackageSearchResult(out var appPackageSearchResult))
            {
                ApplicationPackageSelected(appPackageSearchResult.Id);
            }

            else if (searchResult.TryGetInboxSearchResult(out var inboxSearchResult))
            {
                InboxSelected(inboxSearchResult.AppId);
            }
        }
    }
    private void OnSearchFieldCleared(MouseEventArgs _)
    {
        _globalSearchField?.FocusAsync();
        // After clearing, focus returns to the field and its menu opens again.
        _globalSearchField?.OpenMenuAsync();
    }

    private void ToggleSearchField()
    {
        _searchFieldOpen = !_searchFieldOpen;
        // Opening uses the mobile animation class, while closing uses the same class as
        // DefaultSearchFieldAnimation.
        SearchFieldAnimation = _searchFieldOpen ? "searchTextFieldMobile" : "searchTextFieldHide";
        // Asks OnAfterRender to focus the field only when it has just been opened.
        _shouldFocusSearchField = _searchFieldOpen;
        // The parent receives the new open state.
        OnSearchFieldOpen.InvokeAsync(_searchFieldOpen);
    }

    private string ApplicationSearchFieldStyle
    {
        get
        {
            // Both variants keep the base list class and add a show or hide class, so that the
            // list shows or hides its scrollbar.
            const string showScrollBar = $"""{DefaultApplicationSearchFieldStyle} globalSearchFieldListShow""";
            const string hideScrollBar = $"""{DefaultApplicationSearchFieldStyle} globalSearchFieldListHide""";
            return _contextualMenuOpen ? hideScrollBar : showScrollBar;
        }
    }
    private void ShowScrollbar(bool shouldShowScrollbar)
    {
        // Clears the contextual menu flag so the list goes back to the show class.
        _contextualMenuOpen = false;
    }

    private void OnContextualMenuOpen(bool shouldHide)
    {
        _contextualMenuOpen = shouldHide;
    }

    private async void OnContextualMenuOpened(object? sender, ContextualMenuOpenViewEventArgs e)
    {
        await InvokeAsync(async () =>
        {
            // The view model is initialized before it is stored, so the markup only sees an
            // initialized model, and StateHasChanged then renders it.
            await e.ViewModel.InitializeAsync();
            _contextMenuModel = e.ViewModel.ToSome();
            StateHasChanged();
        });
    }

    private void OnRefreshItems(object? sender, EventArgs e)
    {
        InvokeAsync(() => RefreshItems.InvokeAsync()).CatchAndLog(false);
    }

    private void OnContextualMenuClick(AppId applicationId, ApplicationPackageId applicationPackageId, AppArchitectureType architectureType)
    {
        SearchViewModel?.OpenContextualMenu(new OpenSearchContextMenuParameters(applicationId, applicationPackageId, architectureType));
    }

    private IMaybe<ContextualMenuViewModel> GetContextualViewModel(AppId appId)
    {
        // Returns the stored menu model only when its application matches appId, so only the entry
        // that opened the menu receives it, and every other entry gets an empty value.
        if (_contextMenuModel.TryGetValue(out var vm) && vm.Application is not null && vm.Application.Id.Equals(appId))
        {
            return _contextMenuModel;
        }

        return Actually.No<ContextualMenuViewModel>();
    }
    /// <summary>
    /// Stays null until OnInitializedAsync subscribes, and DisposeAsync checks it before
    /// unsubscribing.
    /// </summary>
    private Guid? _token;

    public async ValueTask DisposeAsync()
    {
        if (_token.HasValue)
        {
            SizeManager.Unsubscribe(_token.Value);
        }

        // Disposal makes the body scrollbar visible again.
        await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
        if (SearchViewModel is not null)
        {
            SearchViewModel.TransitionedToExecutionView -= OnStartExecution;
            SearchViewModel.TransitionedToNavAppExecutionView -= OnStartNavAppExecution;
            SearchViewModel.TransitionedToInboxView -= OnOpenInboxView;
            SearchViewModel.PropertyChanged -= OnPropertyChanged;
            SearchViewModel.ContextualOpened -= OnContextualMenuOpened;
            SearchViewModel.RefreshedItems -= OnRefreshItems;
            // Mirrors the Enrol call in OnInitializedAsync once all handlers have been detached.
            SearchViewModel.Unenrol();
        }
    }
}
