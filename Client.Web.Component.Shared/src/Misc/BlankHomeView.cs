/*
 * Adapts the home presenter's view calls to the web client, where only two of them act: an
 * execution transition becomes a route change through the navigation manager, and an inbox
 * transition opens an inbox dialog in the background. Every other member does nothing, including
 * the login, organization and environment transitions and the initialize, refresh, logo and busy
 * calls, so any state pushed into this view is dropped.
 */
using Client.Glossary;
using Client.Web.Component.Shared.Pages.Dialogs;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Framework;

namespace Client.Web.Component.Shared.Misc;

public class BlankHomeView : IHomeView
{
    private readonly INavigationManager _navigationManager;
    private readonly IDialogService _dialogService;
    private readonly IBackgroundTaskRunner _backgroundTaskRunner;

    public BlankHomeView(INavigationManager navigationManager, IDialogService dialogService, IBackgroundTaskRunner backgroundTaskRunner)
    {
        _navigationManager = navigationManager;
        _dialogService = dialogService;
        _backgroundTaskRunner = backgroundTaskRunner;
    }

    public void TransitionToLoginView()
    {
    }

    public void TransitionToExecutionView(ExecutionId executionId)
    {
        // This is a route change only; the page is reached through the URL that the navigation
        // manager builds.
        _navigationManager.NavigateToExecution(executionId);
    }

    public void TransitionToNavAppExecutionView(NavAppExecutionStartParameters startParameters)
    {
        
    }

    public void TransitionToInboxView(InboxTransition inboxTransition)
    {
        // The key must match the dialog component's parameter name, because MudBlazor assigns
        // dialog parameters to component properties by name.
        DialogParameters parameters = new DialogParameters();
        parameters.Add("InboxTransition", inboxTransition);

        DialogOptions options = new DialogOptions()
        {
            CloseButton = false,
        };
        // Fire-and-forget lets this void method return at once instead of awaiting the dialog; the
        // title is empty and no header close button is offered.
        _backgroundTaskRunner.FireAndForget(() => _dialogService.ShowAsync<InboxDialog>(string.Empty, parameters, options));
    }

    public void TransitionToOrganizationView()
    {
        
    }

    public void TransitionToEnvironmentView(OrganizationId organizationId)
    {
        
    }

    public void Initialize(ApplicationPackageCollection appPackageCollection, FavorizedAppsCollection favorizedAppsCollection, OrganizationLogoSource organizationLogoSource, bool isInboxLoading,
        bool isLogoLoadingComplete)
    {
        
    }

    public void UpdatePackages(ApplicationPackageCollection applicationPackageCollection, FavorizedAppsCollection favorizedAppsCollection)
    {
        
    }

    public void OpenContextualMenu(IContextualMenuPresenter presenter)
    {
        
    }

    public void OnInboxStatusChanged(bool isAnyInboxStillLoading)
    {
        
    }

    public void OnLogoChanged(OrganizationLogoSource organizationLogoSource, bool hasDownloadedComplete)
    {
        
    }

    public void RefreshItems(FavorizedAppsCollection queristFavoriteApps)
    {
        
    }

    public void SetBusyness(bool isBusy)
    {
        
    }
}
