/*
 * Hosts the home screen. It renders a navigation lock, a busy overlay and a diagnostic connection,
 * and once the home view model exists it also renders the app bar and the package view. On
 * initialization it casts the injected home and search views to their concrete view models,
 * subscribes to their change and transition events, and resets the shared focus and step state;
 * Dispose removes those subscriptions. Transition events become navigation calls marshalled
 * through InvokeAsync. After the first render, keys arrive through the key event service and move
 * card focus, open the search field or run the focused card's click action.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Pages.Home;
/// <summary>
/// Implements IKeyListener so that KeyEventService can deliver key presses to OnKeyDown once the
/// component has connected.
/// </summary>
public class HomeNavControllerView : PresenterViewComponentBase<HomeNavControllerViewModel, IHomeNavControllerView, IHomeNavControllerPresenter>, IKeyListener
{
    [Inject] private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;
    [Inject] private IThemeManager ThemeManager { get; set; } = null!;
    [Inject] private KeyEventService KeyEventService { get; set; } = null!;
    [Inject] private IHomeViewCardFocusState CardFocusState { get; set; } = null!;
    [Inject] private IUserStepState UserStepState { get; set; } = null!;
    [Inject] private ISubTaskItemState SubTaskItemState { get; set; } = null!;
    [Inject] private INavigationManager NavigationManager { get; set; } = null!;
    [Inject] private IViewInjector ViewInjector { get; set; } = null!;
    [Inject] private ISearchView SearchView { get; set; } = null!;
    [Inject] private IHomeView HomeView { get; set; } = null!;

    /// <summary>
    /// Stays null until OnInitializedAsync assigns it; the render tree and IsBusy both test it for
    /// that window.
    /// </summary>
    private HomeViewModel? _homeViewModel = null!;
    /// <summary>
    /// Filled by the reference capture when the app bar renders, so before that the search shortcut
    /// finds nothing to open.
    /// </summary>
    private HomeNavAppBar? _homeNavAppBar = null!;
    private SearchViewModel _searchViewModel = null!;
    private ApplicationPackageView _applicationPackageView = null!;
    /// <summary>
    /// Card index used by the arrow keys, which wrap it to stay between 0 and TotalNumberOfCards
    /// inclusive.
    /// </summary>
    private int _elementFocusedIndex = default;
    /// <summary>
    /// Set only on the first render; Dispose disconnects only when it holds a value.
    /// </summary>
    private Guid? _connectionId = null!;
    /// <summary>
    /// Updated by the DiagnosticConnection callback and counted in IsBusy.
    /// </summary>
    private bool _diagnosticViewIsLoading = false;

    /// <summary>
    /// Routes internal navigation through HandleInternalNavigation and shows the overlay while
    /// IsBusy is true.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
    __builder.OpenComponent<NavigationLock>(0);
    __builder.AddComponentParameter(1, "OnBeforeInternalNavigation", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Routing.LocationChangingContext>(this, HandleInternalNavigation)));
    __builder.CloseComponent();
    __builder.AddMarkupContent(2, "\r\n\r\n");
    __builder.OpenComponent<ProgressOverlay>(3);
    __builder.AddComponentParameter(4, "IsBusy", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(IsBusy));
    __builder.CloseComponent();
    __builder.AddMarkupContent(5, "\r\n\r\n");
    __builder.OpenComponent<DiagnosticConnection>(6);
    __builder.AddComponentParameter(7, "OnLoadingChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<System.Boolean>(this, OnDiagnosticLoadingChanged)));
    __builder.CloseComponent();
    // Before initialization only the lock, overlay and diagnostic connection exist; the app bar
    // and package view need the home view model as a parameter.
    if (_homeViewModel is not null)
        {
            __builder.OpenComponent<HomeNavAppBar>(8);
            __builder.AddComponentParameter(9, "SearchViewModel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(_searchViewModel));
            __builder.AddComponentParameter(10, "HomeViewModel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(_homeViewModel));
            __builder.AddComponentParameter(11, "HomeNavViewModel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(ComponentViewModel));
            __builder.AddComponentParameter(12, "OnApplicationPackageSelected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<ApplicationPackageId>(this, OnApplicationPackageSelected)));
            __builder.AddComponentParameter(13, "OnRefreshItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create(this, OnRefreshItems)));
            __builder.AddComponentParameter(14, "OnReloadPackages", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create<System.Action>(this, ReloadPackages)));
            // Keeps the app bar instance for the Ctrl+Alt+F search shortcut in OnKeyDown.
            __builder.AddComponentReferenceCapture(15, (__value) => {
                _homeNavAppBar = (HomeNavAppBar)__value;
            });
            __builder.CloseComponent();
            __builder.AddMarkupContent(16, "\r\n    ");
            __builder.OpenComponent<MudBlazor.MudMainContent>(17);
            __builder.AddAttribute(18, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<ApplicationPackageView>(19);
                __builder2.AddComponentParameter(20, "HomeViewModel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(_homeViewModel));
                __builder2.AddComponentParameter(21, "NavViewModel", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(ComponentViewModel));
                // Keeps the package view for card counts in arrow navigation and for
                // OnRefreshItems.
                __builder2.AddComponentReferenceCapture(22, (__value) => {
                    _applicationPackageView = (ApplicationPackageView)__value;
                });
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Wired to the app bar's reload callback; does nothing if initialization has not run.
    /// </summary>
    private void ReloadPackages() => _homeViewModel?.Reload();
    /// <summary>
    /// True while the home view model is unset, so the overlay covers the screen until
    /// OnInitializedAsync assigns it.
    /// </summary>
    private bool IsBusy => _homeViewModel == null || _homeViewModel.IsBusy || ComponentViewModel.IsBusy || _diagnosticViewIsLoading;

    protected override async Task OnInitializedAsync()
    {
        NavigationManager.ResetHistory();
        // The casts throw if the injected implementations are not these concrete view model types.
        _homeViewModel = (HomeViewModel)HomeView;
        _searchViewModel = (SearchViewModel)SearchView;
        _searchViewModel.OverrideLoadMask(_homeViewModel);
        // Each subscription here has a matching removal in Dispose; a handler added here without
        // one would keep this component referenced after disposal.
        ComponentViewModel.PropertyChanged += OnStateChanged;
        ComponentViewModel.TransitionedToLoginView += OnTransitionToLoginHomeView;
        _homeViewModel.PropertyChanged += OnStateChanged;
        _homeViewModel.TransitionedToExecutionView += OnStartExecution;
        _homeViewModel.TransitionedToLoginView += OnTransitionToLoginHomeView;
        _homeViewModel.TransitionedToEnvironmentSelector += OnTransitionToEnvironmentSelector;
        _homeViewModel.TransitionedToOrganizationSelector += OnTransitionToOrganizationSelector;
        _homeViewModel.HomeViewStrings.OnTranslationChange += OnStateChanged;
        // Paired with Unenrol in Dispose.
        _homeViewModel.Enrol(_homeViewModel);
        // ChangeTheme is async void, so it is not awaited here; it runs again after every render.
        ChangeTheme();
        SubTaskItemState.Clear();
        UserStepState.Clear();
        // Seeds focus with -1. With no element id, OnKeyDown reads this back, so ArrowRight goes
        // from -1 to 0, and ArrowLeft goes to -2, which wraps to TotalNumberOfCards.
        CardFocusState.ChangeCardFocus(-1);
        _homeViewModel.OnRendered();
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Connects only on the first render, so a single listener registration exists per
            // component instance.
            _connectionId = KeyEventService.Connect(this, 1);
        }
        ChangeTheme();
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Lets navigation pass when the home view model is unset or the navigation manager asks to
    /// skip the check. It blocks navigation only when the history is empty and allows it in every
    /// other case.
    /// </summary>
    private Task HandleInternalNavigation(LocationChangingContext context)
    {
        if (_homeViewModel == null || NavigationManager.SkipNextTransitionCheck())
        {
            return Task.CompletedTask;
        }

        if (NavigationManager.GetHistory().Count == 0)
        {
            context.PreventNavigation();
            return Task.CompletedTask;
        }

        return Task.CompletedTask;
    }
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Repeated keys and key presses while a contextual menu is open return false, so they are
        // reported as not handled.
        if (args.Repeat || CardFocusState.IsContextualMenuOpen())
        {
            return new ValueTask<bool>(false);
        }

        // An id of -1 means the caller named no element, so the focused card is taken from the
        // shared focus state.
        if (id == -1)
        {
            _elementFocusedIndex = CardFocusState.GetFocusedCardId();
        }
        else
        {
            _elementFocusedIndex = id;
        }

        // Lowercases single-character keys so that "F" and "f" match the same case, and compares
        // named keys such as "ArrowLeft" as they are.
        switch (args.Key.Length == 1 ? args.Key.ToLower() : args.Key)
        {
            case "f":
                // Opens the search field only with both Alt and Ctrl held and only once the app
                // bar reference has been captured.
                if (args is { AltKey: true, CtrlKey: true })
                {
                    if (_homeNavAppBar is { } searchField)
                    {
                        searchField.OpenSearchField();
                    }
                }
                return new ValueTask<bool>(true);

            // Wraps backwards. With 5 cards, index 0 becomes -1 and then 5.
            case "ArrowLeft":
                if (args.CtrlKey && _applicationPackageView is not null)
                {
                    int numberOfCards = _applicationPackageView.TotalNumberOfCards;
                    _elementFocusedIndex--;
                    if (_elementFocusedIndex < 0)
                    {
                        _elementFocusedIndex = numberOfCards;
                    }
                    CardFocusState.ChangeCardFocus(_elementFocusedIndex);
                    // Re-renders so the new focus shows right away.
                    StateHasChanged();
                    return new ValueTask<bool>(true);
                }
                // Without Ctrl, or before the package view exists, falls through to the unhandled
                // result.
                break;

            // Wraps forwards. With 5 cards, index 5 becomes 6, which exceeds 5, so it resets to 0.
            case "ArrowRight":
                if (args.CtrlKey && _applicationPackageView is not null)
                {
                    int numberOfCards = _applicationPackageView.TotalNumberOfCards;
                    _elementFocusedIndex++;
                    if (_elementFocusedIndex > numberOfCards)
                    {
                        _elementFocusedIndex = 0;
                    }
                    CardFocusState.ChangeCardFocus(_elementFocusedIndex);
                    StateHasChanged();
                    return new ValueTask<bool>(true);
                }
                break;

            case "Enter":
                // Runs the click handler the focused card registered, if any; Enter reports
                // handled either way.
                if (CardFocusState.GetOnClick() is { } onClick)
                {
                    onClick();
                }
                return new ValueTask<bool>(true);
        }

        // Unhandled key press
        return new ValueTask<bool>(false);
    }

    /// <summary>
    /// View model events may be raised off the renderer's synchronization context, so navigation is
    /// marshalled through InvokeAsync. These handlers are async void because event signatures
    /// return void.
    /// </summary>
    private async void OnTransitionToOrganizationSelector(object? sender, EventArgs e) => await InvokeAsync(() => NavigationManager.NavigateToOrganizations());
    private async void OnTransitionToEnvironmentSelector(object? sender, OrganizationId id) => await InvokeAsync(() => NavigationManager.NavigateToEnvironments(id));
    private async void OnTransitionToLoginHomeView(object? b, System.EventArgs _) => await InvokeAsync(() => NavigationManager.NavigateToLogin());
    private async void OnStateChanged(object? b, EventArgs _) => await InvokeAsync(StateHasChanged);
    /// <summary>
    /// Stores the execution start info before navigating, so it is already set when the execution
    /// route is requested.
    /// </summary>
    private async void OnStartExecution(object? b, TransitionedToExecutionViewEventArgs e)
    {
        await InvokeAsync(() =>
        {
            ViewInjector.SetExecutionStartInfo(new ExecutionStartInfo(e.ExecutionId, e.InboxAppReference));
            NavigationManager.NavigateToExecution(e.ExecutionId);
        });
    }

    private async void OnApplicationPackageSelected(ApplicationPackageId id) => await InvokeAsync(() => NavigationManager.NavigateToAppPackage(id));
    /// <summary>
    /// Does nothing until the package view reference has been captured.
    /// </summary>
    private void OnRefreshItems() => _applicationPackageView?.RefreshItems();
    private async void ChangeTheme() => await ThemeScriptHelper.ChangeTheme(ThemeManager.GetCurrentTheme());

    /// <summary>
    /// Checks the home view model because Dispose can run without OnInitializedAsync having
    /// assigned it.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        ComponentViewModel.TransitionedToLoginView -= OnTransitionToLoginHomeView;
        ComponentViewModel.PropertyChanged -= OnStateChanged;
        if (_homeViewModel != null)
        {
            _homeViewModel.PropertyChanged -= OnStateChanged;
            _homeViewModel.TransitionedToExecutionView -= OnStartExecution;
            _homeViewModel.TransitionedToLoginView -= OnTransitionToLoginHomeView;
            _homeViewModel.TransitionedToEnvironmentSelector -= OnTransitionToEnvironmentSelector;
            _homeViewModel.TransitionedToOrganizationSelector -= OnTransitionToOrganizationSelector;
            _homeViewModel.HomeViewStrings.OnTranslationChange -= OnStateChanged;
            _homeViewModel.Unenrol();
        }
        // Disconnects only if the first render connected.
        if (_connectionId.HasValue)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }
    }

    /// <summary>
    /// Only stores the flag; IsBusy reads it on the next render.
    /// </summary>
    private void OnDiagnosticLoadingChanged(bool isLoading)
    {
        _diagnosticViewIsLoading = isLoading;
    }
}
