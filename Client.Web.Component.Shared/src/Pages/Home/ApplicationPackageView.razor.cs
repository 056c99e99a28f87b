/*
 * Renders the home page's card grid from a HomeViewModel: a favorites section, where each entry
 * becomes either an application card or an inbox card, followed by one card per application
 * package. Card clicks are forwarded to the view model, which answers through events that this
 * component turns into navigation, an inbox dialog or a re-render. Event handlers are attached in
 * OnInitialized and detached in Dispose, so both lists must stay matched. After the first
 * successful render with inbox query values, the inbox dialog opens once. The browser's dark-mode
 * setting, read at startup, selects the card colors.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Pages.Home.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Home
{
    public class ApplicationPackageView : ComponentBase, IDisposable
    {
        [Inject]
        private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;
        [Inject]
        private IThemeManager ThemeManager { get; set; } = null!;
        [Inject]
        private INavigationManager NavigationManager { get; set; } = null!;
        [Inject]
        private IViewInjector ViewInjector { get; set; } = null!;
        [Inject]
        private IDialogService DialogService { get; set; } = null!;

        [Parameter, EditorRequired]
        public HomeViewModel HomeViewModel { get; set; } = null!;

        [Parameter, EditorRequired]
        public HomeNavControllerViewModel NavViewModel { get; set; } = null!;

        /// <summary>
        /// Holds the most recently opened and initialized context menu, or none.
        /// GetContextMenuModel hands it only to the card it belongs to.
        /// </summary>
        public IMaybe<ContextualMenuViewModel> ContextMenuModel { get; set; } = Actually.No<ContextualMenuViewModel>();

        [SupplyParameterFromQuery(Name = "inboxId")]
        [Parameter]
        public Guid? InboxId { get; set; }

        [SupplyParameterFromQuery(Name = "inboxVersion")]
        [Parameter]
        public Guid? InboxVersion { get; set; }

        [SupplyParameterFromQuery(Name = "inboxContext")]
        [Parameter]
        public int InboxTransitionContext { get; set; }

        /// <summary>
        /// Set while packages are rendered to the card index of the last package card. It stays
        /// unchanged when there are no packages.
        /// </summary>
        public int TotalNumberOfCards { get; set; } = 0;

        /// <summary>
        /// Set once the query-string inbox dialog has been opened, so later renders do not open it
        /// again.
        /// </summary>
        private bool _inboxDialogRendered;

        /// <summary>
        /// Stays false until OnInitializedAsync reads the browser setting, so any render before
        /// then uses the light color variants.
        /// </summary>
        private bool _hasDarkDataTheme;

        /// <summary>
        /// Wraps the cards in a grid, an item, a grid and an item, each full width at the xs and sm
        /// breakpoints. The constant sequence numbers let Blazor's diffing match frames between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudGrid>(0);
            builder.AddComponentParameter(1, "Spacing", 0);
            builder.AddComponentParameter(2, "Class", "applicationCardGrid");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(outerItem =>
            {
                outerItem.OpenComponent<MudItem>(4);
                outerItem.AddComponentParameter(5, "xs", 12);
                outerItem.AddComponentParameter(6, "sm", 12);
                outerItem.AddAttribute(7, "ChildContent", (RenderFragment)(innerGrid =>
                {
                    innerGrid.OpenComponent<MudGrid>(8);
                    innerGrid.AddComponentParameter(9, "Spacing", 0);
                    innerGrid.AddAttribute(10, "ChildContent", (RenderFragment)(innerItem =>
                    {
                        innerItem.OpenComponent<MudItem>(11);
                        innerItem.AddComponentParameter(12, "xs", 12);
                        innerItem.AddComponentParameter(13, "sm", 12);
                        innerItem.AddAttribute(14, "ChildContent", (RenderFragment)BuildCards);
                        innerItem.CloseComponent();
                    }));
                    innerGrid.CloseComponent();
                }));
                outerItem.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Emits the favorites header, the favorite cards, the packages header and the package
        /// cards, in that order. The card index runs across both lists: favorites get 0..n-1 and
        /// packages continue at n. For example, with 2 favorites and 3 packages, the package cards
        /// get ids 2, 3 and 4.
        /// </summary>
        private void BuildCards(RenderTreeBuilder builder)
        {
            // A null favorites collection counts as having no favorites, so the header is skipped.
            var hasFavorites = HomeViewModel.FavorizedAppsCollection?.ApplicationsAndInboxes.Any() ?? false;
            if (hasFavorites)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "applicationGridLayoutFavourites");
                builder.OpenComponent<MudText>(17);
                builder.AddComponentParameter(18, "Typo", Typo.subtitle1);
                builder.AddComponentParameter(19, "Class", "applicationGridLayoutHeaderText");
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(21, HomeViewModel.HomeViewStrings.Strings.Favorites);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // These three container divs are always emitted, even when empty. They are closed
            // together after the loop.
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "favoriteApplicationContainer");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "applicationGridLayoutHeaderFavorite");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "favoriteApplicationCardContainer");

            var favoriteCount = 0;
            foreach (var item in HomeViewModel.FavorizedAppsCollection?.ApplicationsAndInboxes
                ?? Array.Empty<Either<FavoriteApplication, FavoriteInbox>>())
            {
                // The count is taken and incremented before the Left/Right check, so an item that
                // matches neither still uses up an index and later ids keep their position.
                var cardId = favoriteCount;
                favoriteCount++;

                // Left holds a plain favorite application, which starts the app on click. Right
                // holds a favorite inbox, which opens the inbox instead.
                if (item.Left().TryGetValue(out var favoriteApp))
                {
                    builder.OpenElement(28, "div");
                    builder.AddAttribute(29, "class", "favoriteApplicationCardInnerContainer");
                    builder.OpenComponent<FavoriteApplicationCard>(30);
                    builder.AddComponentParameter(31, "OnClick", (Action)(() => OnApplicationClicked(favoriteApp.Id, favoriteApp.ArchitectureType)));
                    builder.AddComponentParameter(32, "OnContextualClick", (Action)(() => OnApplicationContextualClicked(favoriteApp.FavApp)));
                    builder.AddComponentParameter(33, "Icon", favoriteApp.Icon);
                    // The stored hex color is passed through the theme manager with the dark-mode
                    // flag, so the same favorite can show different colors in dark and light
                    // themes.
                    builder.AddComponentParameter(34, "Color", ThemeManager.GetHexColorForTheme(favoriteApp.HexColor, _hasDarkDataTheme));
                    builder.AddComponentParameter(35, "Title", favoriteApp.Title);
                    builder.AddComponentParameter(36, "Description", favoriteApp.Description);
                    builder.AddComponentParameter(37, "IsPaused", favoriteApp.IsPaused);
                    builder.AddComponentParameter(38, "HasError", favoriteApp.HasErrors);
                    builder.AddComponentParameter(39, "FavoriteApplicationCardId", cardId);
                    // Receives a model only if the open context menu belongs to this app and
                    // package. Every other card gets none.
                    builder.AddComponentParameter(40, "ContextViewModel", GetContextMenuModel(favoriteApp.Id, favoriteApp.PackageId));
                    builder.AddComponentParameter(41, "ApplicationSavedErrorsText", HomeViewModel.HomeViewStrings.Strings.ApplicationSavedErrors);
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                else if (item.Right().TryGetValue(out var favoriteInbox))
                {
                    builder.OpenElement(42, "div");
                    builder.AddAttribute(43, "class", "favoriteApplicationCardInnerContainer");
                    builder.OpenComponent<FavoriteInboxApplicationCard>(44);
                    builder.AddComponentParameter(45, "OnClick", (Action)(() => OnInboxClicked(favoriteInbox.Id)));
                    builder.AddComponentParameter(46, "OnContextualClick", (Action)(() => OnApplicationContextualClicked(favoriteInbox.FavApp)));
                    builder.AddComponentParameter(47, "Icon", favoriteInbox.Icon);
                    builder.AddComponentParameter(48, "Color", ThemeManager.GetHexColorForTheme(favoriteInbox.HexColor, _hasDarkDataTheme));
                    builder.AddComponentParameter(49, "Title", favoriteInbox.Title);
                    builder.AddComponentParameter(50, "Amount", favoriteInbox.NbrOfInboxItems);
                    builder.AddComponentParameter(51, "Description", favoriteInbox.Description);
                    builder.AddComponentParameter(52, "HasError", favoriteInbox.HasErrors);
                    builder.AddComponentParameter(53, "FailedDuringLoading", favoriteInbox.FailedDuringTaskGeneration);
                    builder.AddComponentParameter(54, "FavoriteApplicationCardId", cardId);
                    builder.AddComponentParameter(55, "ContextViewModel", GetContextMenuModel(favoriteInbox.Id, favoriteInbox.PackageId));
                    builder.AddComponentParameter(56, "ApplicationSavedErrorsText", HomeViewModel.HomeViewStrings.Strings.ApplicationSavedErrors);
                    builder.AddComponentParameter(57, "InboxFailLoadText", HomeViewModel.HomeViewStrings.Strings.InboxFailLoad);
                    builder.CloseComponent();

                    // While the inbox is loading, a spinner overlay is drawn over the card.
                    // Clicking the overlay still opens the inbox, so the card is not blocked.
                    if (favoriteInbox.IsLoading)
                    {
                        builder.OpenElement(58, "div");
                        builder.AddAttribute(59, "class", "applicationFavoriteInboxLoadingContainer");
                        builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnInboxClicked(favoriteInbox.Id)));
                        builder.OpenComponent<MudProgressCircular>(61);
                        builder.AddComponentParameter(62, "Color", Color.Default);
                        builder.AddComponentParameter(63, "Indeterminate", true);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }

                    // Closes the wrapper div after the optional overlay, so the overlay sits
                    // inside the same container as the inbox card.
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The result is a nullable bool because of the null-conditional operators. Comparing
            // it to true treats a missing collection the same as an empty one.
            var hasPackages = HomeViewModel.ApplicationPackageCollection?.ApplicationPackages?.Any();
            if (hasPackages == true)
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "applicationGridLayout");
                builder.OpenComponent<MudText>(66);
                builder.AddComponentParameter(67, "Typo", Typo.subtitle1);
                builder.AddComponentParameter(68, "Class", "applicationGridLayoutHeaderText");
                builder.AddAttribute(69, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(70, HomeViewModel.HomeViewStrings.Strings.ApplicationPackages);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "applicationPackageContainer");

            var packageCount = 0;
            foreach (var appPackage in HomeViewModel.ApplicationPackageCollection?.ApplicationPackages
                ?? Enumerable.Empty<ApplicationPackage>())
            {
                // Package indices continue after the favorites so that DOM ids and card ids do not
                // collide with favorite card ids.
                var index = favoriteCount + packageCount;
                TotalNumberOfCards = favoriteCount + packageCount;
                packageCount++;

                builder.OpenElement(73, "div");
                // The element id is the numeric card index, matching ApplicationPackageCardId on
                // the card inside it.
                builder.AddAttribute(74, "id", index);
                builder.AddAttribute(75, "style", "display: flex;");
                // The wrapper div and the card both route clicks to package navigation, so a click
                // anywhere in the wrapper area navigates.
                builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AppPackageSelected(appPackage.Id, index)));
                builder.OpenComponent<ApplicationPackageCard>(77);
                builder.AddComponentParameter(78, "OnClick", (Action)(() => AppPackageSelected(appPackage.Id, index)));
                builder.AddComponentParameter(79, "Icon", appPackage.Icon);
                builder.AddComponentParameter(80, "Color", ThemeManager.GetHexColorForTheme(appPackage.HexColor, _hasDarkDataTheme));
                builder.AddComponentParameter(81, "Title", appPackage.Title);
                builder.AddComponentParameter(82, "NumberOfApps", appPackage.NumberOfApplications);
                builder.AddComponentParameter(83, "ApplicationPackageCardId", index);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Matches the stored model against both the application id and the package id. A mismatch
        /// on either, no stored model, or a null Application all return none.
        /// </summary>
        private IMaybe<ContextualMenuViewModel> GetContextMenuModel(AppId appId, ApplicationPackageId appPackageId)
        {
            if (ContextMenuModel.TryGetValue(out var contextMenuViewModel) &&
                contextMenuViewModel.Application?.Id == appId &&
                contextMenuViewModel.Application?.PackageId == appPackageId)
            {
                return ContextMenuModel;
            }
            return Actually.No<ContextualMenuViewModel>();
        }

        /// <summary>
        /// Subscribes synchronously before any render so that no view-model event is missed. Each
        /// subscription here must be removed in Dispose, or the view model keeps calling into a
        /// disposed component.
        /// </summary>
        protected override void OnInitialized()
        {
            HomeViewModel.ContextualOpened += OnContextualMenuOpened;
            HomeViewModel.TransitionedToExecutionView += OnStartExecution;
            HomeViewModel.TransitionedToNavAppExecutionView += OnStartNavAppExecution;
            HomeViewModel.OnInboxUpdate += OnInboxUpdate;
            HomeViewModel.TransitionedToInboxView += OnOpenInboxView;

            HomeViewModel.PropertyChanged += OnStateChanged;

            base.OnInitialized();
        }

        /// <summary>
        /// Blazor renders once while this await is pending and again after it completes, so cards
        /// are redrawn with the detected theme colors.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var isDark = await ThemeScriptHelper.IsBrowserSetToDarkMode();
            _hasDarkDataTheme = isDark;

            await base.OnInitializedAsync();
        }

        
        /// <summary>
        /// Runs after every render, but opens the dialog only the first time a transition can be
        /// built from the inbox query values. The flag is set before the await, so renders
        /// triggered while the dialog opens do not open a second one. If the values cannot form a
        /// transition, the check repeats on later renders.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            InboxTransition transition = default!;
            if (!_inboxDialogRendered && ElbeRix.Flow.Client.Presenter.Home.Inboxes.InboxTransition.TryCreateTransition(
        InboxId,
        InboxVersion,
        InboxTransitionContext, out transition))
            {
                _inboxDialogRendered = true;
                await OpenInbox(transition);
            }


            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// View-model events may arrive off the renderer's synchronization context. InvokeAsync
        /// marshals StateHasChanged back onto it.
        /// </summary>
        private async void OnInboxUpdate(object? sender, EventArgs e)
        {
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handles inbox transitions requested by the view model, for example after OnInboxClicked.
        /// It uses the same dialog path as the query-string case.
        /// </summary>
        private async void OnOpenInboxView(object? b, TransitionedToInboxViewEventArgs e)
        {
            await OpenInbox(e.InboxTransition);
        }

        /// <summary>
        /// Passes the transition to InboxDialog under its parameter name. The dialog is shown with
        /// an empty title and no close button.
        /// </summary>
        private async Task OpenInbox(InboxTransition transition)
        {
            var parameters = new DialogParameters
            {
                { nameof(InboxDialog.InboxTransition), transition }
            };

            var options = new DialogOptions { CloseButton = false };

            await DialogService.ShowAsync<InboxDialog>(string.Empty, parameters, options);
        }

        /// <summary>
        /// Initializes the menu view model before storing it, so cards never receive an
        /// uninitialized model. It then re-renders, and the matching card picks up the model
        /// through GetContextMenuModel.
        /// </summary>
        private async void OnContextualMenuOpened(object? b, ContextualMenuOpenViewEventArgs e)
        {
            await e.ViewModel.InitializeAsync();
            ContextMenuModel = e.ViewModel.ToSome();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Only asks the view model to start the app. Navigation happens later, when the view model
        /// raises a transition event.
        /// </summary>
        private void OnApplicationClicked(AppId id, AppArchitectureType architectureType)
        {
            HomeViewModel.StartApplication(new StartApplicationParameters(id, architectureType));
        }

        private void OnInboxClicked(AppId id)
        {
            HomeViewModel.OpenInbox(id);
        }


        /// <summary>
        /// Used by both favorite application cards and favorite inbox cards, each passing its
        /// FavApp.
        /// </summary>
        private void OnApplicationContextualClicked(FavoriteApp favoriteApp)
        {
            HomeViewModel.OpenContextualMenu(favoriteApp);
        }



        /// <summary>
        /// Navigation runs inside InvokeAsync so that it executes on the renderer's context.
        /// </summary>
        private async void AppPackageSelected(ApplicationPackageId id, int index)
        {
            await InvokeAsync(() =>
            {
                NavigationManager.NavigateToAppPackage(id);
            });
        }

        /// <summary>
        /// The start info is stored in the view injector before navigating, so the execution view
        /// can read the execution id and inbox reference when it loads.
        /// </summary>
        private async void OnStartExecution(object? s, TransitionedToExecutionViewEventArgs e)
        {
            await InvokeAsync(() =>
            {
                ViewInjector.SetExecutionStartInfo(
                new ExecutionStartInfo(e.ExecutionId, e.InboxAppReference));
                NavigationManager.NavigateToExecution(e.ExecutionId);
            });
        }

        private async void OnStartNavAppExecution(object? b, NavAppExecutionStartParameters startParameters)
        {
            await InvokeAsync(() =>
            {
                NavigationManager.NavigateToNavAppExecution(startParameters);
            });
        }

        private void OnApplicationContextualClicked(ApplicationPackageId id)
        {

        }

        /// <summary>
        /// Forces a re-render from outside the component. The caller must already be on the
        /// renderer's context, because this calls StateHasChanged directly without InvokeAsync.
        /// </summary>
        public void RefreshItems()
        {
            StateHasChanged();
        }

        /// <summary>
        /// Removes exactly the handlers added in OnInitialized.
        /// </summary>
        public void Dispose()
        {
            HomeViewModel.ContextualOpened -= OnContextualMenuOpened;
            HomeViewModel.TransitionedToExecutionView -= OnStartExecution;
            HomeViewModel.TransitionedToNavAppExecutionView -= OnStartNavAppExecution;
            HomeViewModel.OnInboxUpdate -= OnInboxUpdate;
            HomeViewModel.TransitionedToInboxView -= OnOpenInboxView;

            HomeViewModel.PropertyChanged -= OnStateChanged;
        }

        /// <summary>
        /// Any property change on the home view model triggers a full re-render of the grid,
        /// whichever property changed.
        /// </summary>
        private async void OnStateChanged(object? b, PropertyChangedEventArgs _)
        {
            await InvokeAsync(StateHasChanged);
        }
    }
}
