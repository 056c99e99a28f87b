/*
 * Renders an application package as a grid of cards, one per application or inbox, with a progress
 * overlay and an app bar on top, and routes card clicks and keyboard input to its view model.
 * ResolveViewModel builds the view model from the injected presenter and subscribes to its events,
 * and Dispose removes those same handlers. The view model's events either re-render the component
 * on the renderer's dispatcher, open an inbox dialog, or navigate to an execution. Keyboard focus
 * is a card index shared through CardFocusState, and the render pass records the highest index so
 * arrow keys can wrap around. An inbox dialog can also open once on first render from the inbox
 * query parameters.
 */
using System.ComponentModel;
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Pages.Home.Components;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Home.Package;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Search;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using IThemeManager = ElbeRix.Flow.Client.Presenter.Shared.IThemeManager;

namespace Client.Web.Component.Shared.Pages.Home;

public class ApplicationPackageContentView : PresenterViewComponentBase<ApplicationPackageContentViewModel, IApplicationPackageContentView, IApplicationPackageContentPresenter>, IKeyListener
{
    /// <summary>
    /// Set once in OnInitialized from the injected search view; handed to the app bar and used by
    /// ResolveViewModel to override the load mask.
    /// </summary>
    private SearchViewModel? _searchViewModel;

    /// <summary>
    /// Captured by the render tree so Ctrl+Alt+F can open the app bar's search field.
    /// </summary>
    private ApplicationPackageContentAppBar? _applicationPackageAppBar;

    /// <summary>
    /// Holds the highest card index from the last render, not the card count: with three cards it
    /// is 2. With no cards it keeps its previous value.
    /// </summary>
    private int _totalNumberOfCards;

    /// <summary>
    /// Current card index for keyboard navigation; -1 means no card is focused.
    /// </summary>
    private int _elementFocusedIndex;

    /// <summary>
    /// Last seen mobile state, so OnSizeChange re-renders only when the breakpoint crosses the
    /// mobile boundary.
    /// </summary>
    private bool _isMobile;

    /// <summary>
    /// Keeps the query-string inbox dialog from opening more than once.
    /// </summary>
    private bool _inboxDialogRendered;

    /// <summary>
    /// Stays false until OnInitializedAsync has queried the theme, so the first card colors use the
    /// light variant.
    /// </summary>
    private bool _hasDarkDataTheme;

    /// <summary>
    /// Token from the size manager subscription; Dispose needs it to unsubscribe.
    /// </summary>
    private Guid? _connectionId;

    /// <summary>
    /// Key event connection id; it is set only after the first render, so Dispose checks it before
    /// disconnecting.
    /// </summary>
    private Guid? _token;

    private bool _diagnosticViewIsLoading;

    [Inject]
    private SingleTranslationResolver<IContextualMenuStrings> ContextualMenuStrings { get; set; } = null!;

    [Inject]
    private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;

    [Inject]
    private IThemeManager ThemeManager { get; set; } = null!;

    [Inject]
    private SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; set; } = null!;

    [Inject]
    private KeyEventService KeyEventService { get; set; } = null!;

    [Inject]
    private INavigationManager NavigationManager { get; set; } = null!;

    [Inject]
    private ISearchView SearchView { get; set; } = null!;

    [Inject]
    private IDialogService DialogService { get; set; } = null!;

    [Inject]
    private IViewInjector ViewInjector { get; set; } = null!;

    [Inject]
    private WindowSizeManagerService SizeManager { get; set; } = null!;

    [Inject]
    private IHomeViewCardFocusState CardFocusState { get; set; } = null!;

    /// <summary>
    /// Holds the most recently opened contextual menu model; GetContextualViewModel hands it only
    /// to the card it belongs to.
    /// </summary>
    private IMaybe<ContextualMenuViewModel> ContextMenuModel { get; set; } = Actually.No<ContextualMenuViewModel>();

    [Parameter]
    public ApplicationPackageId? ApplicationPackageId { get; set; }

    [SupplyParameterFromQuery(Name = "inboxId")]
    [Parameter]
    public Guid? InboxId { get; set; }

    [SupplyParameterFromQuery(Name = "inboxVersion")]
    [Parameter]
    public Guid? InboxVersion { get; set; }

    [SupplyParameterFromQuery(Name = "inboxContext")]
    [Parameter]
    public int InboxTransitionContext { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so the Blazor diff can match frames
        // between renders; gaps in the numbering are harmless.
        builder.OpenComponent<DiagnosticConnection>(0);
        builder.AddComponentParameter(1, "OnLoadingChanged", EventCallback.Factory.Create<bool>(this, OnDiagnosticLoadingChanged));
        builder.CloseComponent();

        builder.OpenComponent<ProgressOverlay>(3);
        // The overlay shows while either the view model is busy or the diagnostic connection
        // reports loading.
        builder.AddComponentParameter(4, "IsBusy", ComponentViewModel.IsBusy || _diagnosticViewIsLoading);
        builder.CloseComponent();

        builder.OpenComponent<ApplicationPackageContentAppBar>(6);
        builder.AddComponentParameter(7, "ApplicationName", ComponentViewModel.PackageName);
        // A null collection shows zero applications instead of throwing.
        builder.AddComponentParameter(8, "NumberOfApplications", ComponentViewModel.ApplicationPackageContentCollection?.ApplicationsAndInboxes.Count() ?? 0);
        builder.AddComponentParameter(9, "SearchViewModel", _searchViewModel);
        builder.AddComponentParameter(10, "IsLoadingInbox", ComponentViewModel.IsInboxLoading);
        builder.AddComponentParameter(11, "ApplicationPackageId", ApplicationPackageId);
        // The Action argument supplied by the app bar is ignored; ReloadAppPackage reloads the
        // current package id.
        builder.AddComponentParameter(12, "OnReloadAppPackage", EventCallback.Factory.Create<Action>(this, ReloadAppPackage));
        builder.AddComponentParameter(13, "OnApplicationPackageSelected", EventCallback.Factory.Create<ApplicationPackageId>(this, OnApplicationPackageSelected));
        builder.AddComponentParameter(14, "OnRefreshItems", EventCallback.Factory.Create(this, RefreshItems));
        builder.AddComponentReferenceCapture(15, value => _applicationPackageAppBar = (ApplicationPackageContentAppBar)value);
        builder.CloseComponent();

        builder.OpenComponent<MudMainContent>(17);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(mainBuilder =>
        {
            mainBuilder.OpenComponent<MudGrid>(19);
            mainBuilder.AddComponentParameter(20, "Spacing", 0);
            mainBuilder.AddComponentParameter(21, "Class", "applicationCardGrid");
            mainBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(outerGridBuilder =>
            {
                outerGridBuilder.OpenComponent<MudItem>(23);
                outerGridBuilder.AddComponentParameter(24, "xs", 12);
                outerGridBuilder.AddComponentParameter(25, "sm", 12);
                outerGridBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(outerItemBuilder =>
                {
                    outerItemBuilder.OpenComponent<MudGrid>(27);
                    outerItemBuilder.AddComponentParameter(28, "Spacing", 0);
                    outerItemBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(innerGridBuilder =>
                    {
                        innerGridBuilder.OpenComponent<MudItem>(30);
                        innerGridBuilder.AddComponentParameter(31, "xs", 12);
                        innerGridBuilder.AddComponentParameter(32, "sm", 12);
                        innerGridBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(cardBuilder =>
                        {
                            cardBuilder.OpenElement(34, "div");
                            cardBuilder.AddAttribute(35, "class", "applicationPackageContentCardContainer");

                            var cardIndex = 0;
                            // Each item is either an application (Left) or an inbox (Right); a
                            // missing collection renders an empty container.
                            foreach (IEither<Application, InboxApp> item in ComponentViewModel.ApplicationPackageContentCollection?.ApplicationsAndInboxes ?? Array.Empty<Either<Application, InboxApp>>())
                            {
                                var cardId = cardIndex;
                                // Overwritten on every iteration, so after the loop it holds the
                                // last index: four cards give 3.
                                _totalNumberOfCards = cardIndex;
                                cardIndex++;

                                if (item.Left().TryGetValue(out var app))
                                {
                                    cardBuilder.OpenElement(36, "div");
                                    // The wrapper div's DOM id is the card index, the same number
                                    // used for keyboard focus.
                                    cardBuilder.AddAttribute(37, "id", cardId);
                                    cardBuilder.AddAttribute(38, "style", "display: flex;");
                                    cardBuilder.OpenComponent<ApplicationItemCard>(39);
                                    cardBuilder.AddComponentParameter(40, "OnClick", new Action(() => OnApplicationClicked(app.Id, app.ArchitectureType)));
                                    cardBuilder.AddComponentParameter(41, "OnContextualClick", new Action(() => OnApplicationContextualClicked(app.Id, app.ArchitectureType)));
                                    cardBuilder.AddComponentParameter(42, "OnFavorizeClicked", new Action(() => OnFavorizeClicked(app.Id)));
                                    cardBuilder.AddComponentParameter(43, "HasContextualClick", true);
                                    cardBuilder.AddComponentParameter(44, "Icon", app.Icon);
                                    cardBuilder.AddComponentParameter(45, "Color", ThemeManager.GetHexColorForTheme(app.HexColor, _hasDarkDataTheme));
                                    cardBuilder.AddComponentParameter(46, "Title", app.Title);
                                    cardBuilder.AddComponentParameter(47, "VersionNumber", app.VersionNumber);
                                    cardBuilder.AddComponentParameter(48, "Description", app.Description);
                                    cardBuilder.AddComponentParameter(49, "IsPaused", app.IsPaused);
                                    cardBuilder.AddComponentParameter(50, "HasErrors", app.HasErrors);
                                    cardBuilder.AddComponentParameter(51, "IsFavorite", app.IsFavorized);
                                    cardBuilder.AddComponentParameter(52, "ApplicationCardId", cardId);
                                    // Receives Some only if this application's contextual menu is
                                    // the open one, otherwise No.
                                    cardBuilder.AddComponentParameter(53, "ContextViewModel", GetContextualViewModel(app.Id));
                                    cardBuilder.AddComponentParameter(54, "ApplicationSavedErrorsText", HomeViewStrings.Strings.ApplicationSavedErrors);
                                    cardBuilder.CloseComponent();
                                    cardBuilder.CloseElement();
                                }
                                else if (item.Right().TryGetValue(out var inbox))
                                {
                                    cardBuilder.OpenElement(55, "div");
                                    cardBuilder.AddAttribute(56, "id", cardId);
                                    cardBuilder.AddAttribute(57, "style", "display: flex; flex-direction: column; position: relative;");
                                    cardBuilder.OpenComponent<ApplicationInboxCard>(58);
                                    cardBuilder.AddComponentParameter(59, "OnClick", new Action(() => OnInboxClicked(inbox.Id)));
                                    // Inboxes have no architecture type, so the default value is
                                    // passed to the shared contextual handler.
                                    cardBuilder.AddComponentParameter(60, "OnContextualClick", new Action(() => OnApplicationContextualClicked(inbox.Id, default(AppArchitectureType))));
                                    cardBuilder.AddComponentParameter(61, "OnFavorizeClicked", new Action(() => OnFavorizeClicked(inbox.Id)));
                                    cardBuilder.AddComponentParameter(62, "IsFavorite", inbox.IsFavorite);
                                    cardBuilder.AddComponentParameter(63, "Icon", inbox.Icon);
                                    cardBuilder.AddComponentParameter(64, "Color", ThemeManager.GetHexColorForTheme(inbox.HexColor, _hasDarkDataTheme));
                                    cardBuilder.AddComponentParameter(65, "Title", inbox.Title);
                                    cardBuilder.AddComponentParameter(66, "Description", inbox.Description);
                                    cardBuilder.AddComponentParameter(67, "VersionNumber", inbox.VersionNumber);
                                    cardBuilder.AddComponentParameter(68, "HasErrors", inbox.HasErrors);
                                    cardBuilder.AddComponentParameter(69, "FailedDuringLoading", inbox.FailedDuringLoading);
                                    cardBuilder.AddComponentParameter(70, "Amount", inbox.NbrOfTasks);
                                    cardBuilder.AddComponentParameter(71, "ApplicationCardId", cardId);
                                    cardBuilder.AddComponentParameter(72, "ApplicationSavedErrorsText", HomeViewStrings.Strings.ApplicationSavedErrors);
                                    cardBuilder.AddComponentParameter(73, "ContextViewModel", GetContextualViewModel(inbox.Id));
                                    cardBuilder.AddComponentParameter(74, "InboxFailLoadText", HomeViewStrings.Strings.InboxFailLoad);
                                    cardBuilder.CloseComponent();

                                    // While the inbox loads, a spinner is laid over the card, and
                                    // clicking the spinner still opens the inbox.
                                    if (inbox.IsLoading)
                                    {
                                        cardBuilder.OpenElement(75, "div");
                                        cardBuilder.AddAttribute(76, "class", "applicationInboxLoadingContainer");
                                        cardBuilder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInboxClicked(inbox.Id)));
                                        cardBuilder.OpenComponent<MudProgressCircular>(78);
                                        cardBuilder.AddComponentParameter(79, "Color", Color.Default);
                                        cardBuilder.AddComponentParameter(80, "Indeterminate", true);
                                        cardBuilder.CloseComponent();
                                        cardBuilder.CloseElement();
                                    }

                                    cardBuilder.CloseElement();
                                }
                            }

                            cardBuilder.CloseElement();
                        }));
                        innerGridBuilder.CloseComponent();
                    }));
                    outerItemBuilder.CloseComponent();
                }));
                outerGridBuilder.CloseComponent();
            }));
            mainBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        // The returned token is kept so Dispose can remove the breakpoint callback.
        _token = SizeManager.Subscribe(OnSizeChange);
        // The injected search view is cast to its concrete view model; an implementation of
        // another type makes this cast throw.
        _searchViewModel = (SearchViewModel?)SearchView;
        // Resets shared focus so no card is highlighted when the page opens.
        CardFocusState.ChangeCardFocus(-1);
        base.OnInitialized();
    }

    protected override async Task OnInitializedAsync()
    {
        // Theme detection is awaited before the base initialization continues.
        _hasDarkDataTheme = await ThemeScriptHelper.HasDarkTheme();
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Captures the current mobile state as the baseline for later OnSizeChange
            // comparisons.
            _isMobile = SizeManager.IsMobile;
            // Keyboard handling is registered only after the first render, at weight 1.
            _connectionId = KeyEventService.Connect(this, weight: 1);

            // Opens the dialog only when the query parameters form a valid transition, and only on
            // the first render.
            if (!_inboxDialogRendered && InboxTransition.TryCreateTransition(InboxId, InboxVersion, InboxTransitionContext, out var transition))
            {
                OpenInbox(transition);
                _inboxDialogRendered = true;
            }
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    private void OnApplicationContextualClicked(AppId itemId, AppArchitectureType architectureType)
    {
        // Asks the view model to open the menu; the result comes back through ContextualOpened and
        // OnContextualMenuOpened.
        ComponentViewModel.OpenContextualMenu(new OpenContextMenuParameters(itemId, architectureType));
    }

    private void OnApplicationClicked(AppId id, AppArchitectureType architectureType)
    {
        // Execution starts are reported back through the TransitionedToExecution and
        // TransitionedToNavAppExecution events, which navigate.
        ComponentViewModel.StartApplication(new StartApplicationParameters(id, architectureType));
    }

    private void OnInboxClicked(AppId id)
    {
        // The dialog itself opens when the view model raises TransitionedToInboxView.
        ComponentViewModel.OpenInbox(id);
    }

    private void OnFavorizeClicked(AppId id)
    {
        ComponentViewModel.ToggleFavorite(id);
    }

    private void OnOpenInboxView(object? sender, TransitionedToInboxViewEventArgs e)
    {
        OpenInbox(e.InboxTransition);
    }

    private void OpenInbox(InboxTransition transition)
    {

        var parameters = new DialogParameters<InboxDialog>
        {
            { x => x.InboxTransition, transition }
        };

        var options = new DialogOptions
        {
            CloseButton = false
        };

        // The dialog task is not awaited, so this returns as soon as the dialog is requested; the
        // title is empty and there is no close button.
        DialogService.ShowAsync<InboxDialog>(string.Empty, parameters, options);
    }

    /// <summary>
    /// Returns true when the key was handled here and false to leave it to other listeners; id is a
    /// card index passed in, or -1 to use the shared focus.
    /// </summary>
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Held-down key repeats and any key pressed while a contextual menu is open are left
        // unhandled.
        if (args.Repeat || CardFocusState.IsContextualMenuOpen())
        {
            return ValueTask.FromResult(false);
        }

        _elementFocusedIndex = id == -1 ? CardFocusState.GetFocusedCardId() : id;

        // Single-character keys are lowercased so "F" and "f" match the same case; named keys such
        // as "ArrowLeft" stay as they are.
        var key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;

        switch (key)
        {
            case "f":
                // Every "f" press is reported as handled, but only Ctrl+Alt+F opens the search
                // field.
                if (args.AltKey && args.CtrlKey)
                {
                    _applicationPackageAppBar?.OpenSearchField();
                }

                return ValueTask.FromResult(true);

            case "ArrowLeft" when args.CtrlKey:
                var maxIndexLeft = _totalNumberOfCards;
                // Moving left from index 0 gives -1, which wraps to the last card: with three
                // cards the focus goes to 2.
                _elementFocusedIndex--;
                if (_elementFocusedIndex < 0)
                {
                    _elementFocusedIndex = maxIndexLeft;
                }

                CardFocusState.ChangeCardFocus(_elementFocusedIndex);
                StateHasChanged();
                return ValueTask.FromResult(true);

            case "ArrowRight" when args.CtrlKey:
                var maxIndexRight = _totalNumberOfCards;
                // Moving right past the last index wraps to 0; from the initial -1 the first press
                // lands on 0.
                _elementFocusedIndex++;
                if (_elementFocusedIndex > maxIndexRight)
                {
                    _elementFocusedIndex = 0;
                }

                CardFocusState.ChangeCardFocus(_elementFocusedIndex);
                StateHasChanged();
                return ValueTask.FromResult(true);

            case "Enter":
                // Invokes the click handler registered for the focused card, if there is one.
                CardFocusState.GetOnClick()?.Invoke();
                return ValueTask.FromResult(true);
        }

        return ValueTask.FromResult(false);
    }

    private void OnTransitionToExecution(object? sender, ExecutionId id)
    {
        // The start info carries no app version reference and is stored in the injector before
        // navigation begins.
        ViewInjector.SetExecutionStartInfo(new ExecutionStartInfo(id, Actually.No<AppVersionReference>()));
        NavigationManager.NavigateToExecution(id);
    }

    private void OnTransitionToNavAppExecution(object? sender, NavAppExecutionStartParameters startParameters)
    {
        NavigationManager.NavigateToNavAppExecution(startParameters);
    }

    /// <summary>
    /// Runs on the renderer's dispatcher through InvokeAsync, since this async void handler can be
    /// reached outside the render context.
    /// </summary>
    private async void OnApplicationPackageSelected(ApplicationPackageId applicationPackageId)
    {
        await InvokeAsync(() =>
        {
            NavigationManager.NavigateToAppPackage(applicationPackageId);
            StateHasChanged();
        });
    }

    private async void OnStateChanged(object? sender, PropertyChangedEventArgs _)
    {
        // View model property changes may arrive off the dispatcher, so the re-render is
        // marshalled through InvokeAsync.
        await InvokeAsync(StateHasChanged);
    }

    private async void OnInboxUpdate(object? sender, EventArgs e)
    {
        await InvokeAsync(StateHasChanged);
    }

    private void ReloadAppPackage()
    {
        // Does nothing when no package id is set.
        if (ApplicationPackageId is { } id)
        {
            ComponentViewModel.Reload(id);
        }
    }

    private void OnSizeChange(Breakpoint breakpoint)
    {
        // Re-renders only when the mobile state flips, not on every breakpoint change.
        if (SizeManager.IsMobile && !_isMobile)
        {
            _isMobile = true;
            // The returned task is not awaited.
            InvokeAsync(StateHasChanged);
        }
        else if (!SizeManager.IsMobile && _isMobile)
        {
            _isMobile = false;
            InvokeAsync(StateHasChanged);
        }
    }

    private async void OnContextualMenuOpened(object? model, ContextualMenuOpenViewEventArgs e)
    {
        // The menu model is initialized before it is stored, so the card receives an already
        // initialized model on the next render.
        await e.ViewModel.InitializeAsync();
        ContextMenuModel = e.ViewModel.ToSome();
        await InvokeAsync(StateHasChanged);
    }

    private void RefreshItems()
    {
        StateHasChanged();
    }

    private IMaybe<ContextualMenuViewModel> GetContextualViewModel(AppId appId)
    {
        // Matches by the menu's application id: a menu opened for app A gives app A's card Some
        // and every other card No. A menu with no application gives No to every card.
        if (ContextMenuModel.TryGetValue(out var value) && value.Application is not null && value.Application.Id.Equals(appId))
        {
            return ContextMenuModel;
        }
        return Actually.No<ContextualMenuViewModel>();
    }

    #region IDisposable

    public override void Dispose()
    {
        // The subscription is removed only if OnInitialized created it.
        if (_token.HasValue)
            SizeManager.Unsubscribe(_token.Value);

        // The connection is opened on first render, so a component disposed before rendering has
        // none to close.
        if (_connectionId.HasValue)
            KeyEventService.Disconnect(_connectionId.Value);

        // These removals mirror the handlers added in ResolveViewModel.
        ComponentViewModel.ContextualOpened -= OnContextualMenuOpened;
        ComponentViewModel.TransitionedToExecution -= OnTransitionToExecution;
        ComponentViewModel.TransitionedToNavAppExecution -= OnTransitionToNavAppExecution;
        ComponentViewModel.TransitionedToInboxView -= OnOpenInboxView;
        ComponentViewModel.PropertyChanged -= OnStateChanged;
        ComponentViewModel.OnInboxUpdate -= OnInboxUpdate;

        base.Dispose();
    }

    #endregion

    protected override ApplicationPackageContentViewModel ResolveViewModel()
    {
        // Fails with InvalidOperationException when the route supplies no ApplicationPackageId,
        // since the presenter is chosen by that id.
        var viewModel = new ApplicationPackageContentViewModel(
            ViewInjector.GetApplicationPackageContentViewPresenter(ApplicationPackageId ?? throw new InvalidOperationException("ApplicationPackageId is required.")),
            ContextualMenuStrings);

        viewModel.ContextualOpened += OnContextualMenuOpened;
        viewModel.TransitionedToExecution += OnTransitionToExecution;
        viewModel.TransitionedToNavAppExecution += OnTransitionToNavAppExecution;
        viewModel.TransitionedToInboxView += OnOpenInboxView;
        viewModel.PropertyChanged += OnStateChanged;
        viewModel.OnInboxUpdate += OnInboxUpdate;

        // The override applies only if _searchViewModel is already set when this runs; otherwise
        // the null check skips it.
        _searchViewModel?.OverrideLoadMask(viewModel);
        return viewModel;
    }

    /// <summary>
    /// Only records the flag; the overlay reads it on the next render of this component.
    /// </summary>
    private void OnDiagnosticLoadingChanged(bool isLoading) =>
        _diagnosticViewIsLoading = isLoading;
}
