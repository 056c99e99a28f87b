/*
 * Root Blazor component whose render tree is built by hand in BuildRenderTree: the MudBlazor
 * dialog, snackbar and popover providers, an update progress overlay, and a router that finds
 * pages in this assembly and in the one holding Execution. Initialization registers the
 * dispatcher, subscribes to update events, awaits PrepareService.PrepareAsync, and then, once the
 * view injector is ready, checks the selected installation for updates and checks again whenever a
 * new installation is chosen. Pages stay behind a busy overlay until preparation has started and
 * the client navigation manager has navigated once. After a render, an update-available toast is
 * raised once per installation, and its action starts the update.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Client.Blazor.Pages;
using Client.Shared.Composition;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Layouts;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Login;

namespace Client.Web.Forms;

using ElbeRix.Framework.Util;

public class App : ComponentBase
{
    [Inject]
    private IPrepareService PrepareService { get; set; }
    [Inject]
    private ISnackbar Snackbar { get; set; }
    [Inject]
    private UpdateService Update { get; set; }
    /// <summary>
    /// Set when the update toast is raised so later renders don't add it again; OnNewInstallation
    /// clears it so the next installation can show its own toast.
    /// </summary>
    private bool _isShowingUpdateIsAvailable;
    [Inject]
    private InvokeAsyncDispatcher InvokeDispatcher { get; set; }
    [Inject]
    private INavigationManager NavigationManager { get; set; }
    [Inject]
    private IViewInjector ViewInjector { get; set; }

    /// <summary>
    /// Extra assemblies the router scans for routable pages, alongside App's own assembly.
    /// </summary>
    private static readonly IEnumerable<Assembly> Pages = [typeof(Execution).Assembly];

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders; keep
    /// them unique and in source order when adding frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialogProvider>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\r\n");
        builder.OpenComponent<MudSnackbarProvider>(2);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");
        builder.OpenComponent<MudPopoverProvider>(4);
        builder.CloseComponent();
        builder.AddMarkupContent(5, "\r\n\r\n");

        builder.OpenComponent<ProgressOverlay>(6);
        // The overlay is busy while an update runs, and it refreshes when
        // UpdateServiceStateChanged fires, through the handler subscribed in OnInitializedAsync.
        builder.AddComponentParameter(7, "IsBusy", Update.IsUpdating);
        builder.AddComponentParameter(8, "LoadingMessage", GetUpdateMessage());
        builder.CloseComponent();

        // The audio component is only part of the tree while PrepareService.Started is true.
        if (PrepareService.Started)
        {
            builder.OpenComponent<AudioComponent>(9);
            builder.CloseComponent();
        }

        builder.OpenComponent<Router>(10);
        builder.AddComponentParameter(11, "AppAssembly", typeof(App).Assembly);
        builder.AddComponentParameter(12, "AdditionalAssemblies", Pages);
        builder.AddAttribute(13, "Found", (RenderFragment<RouteData>)(routeData => found =>
        {
            // Both conditions must hold. A ClientNavigationManager that has not navigated yet, or
            // any other INavigationManager implementation, gets the busy overlay instead of the
            // page.
            if (PrepareService.Started && NavigationManager is ClientNavigationManager { HasNavigatedOnce: true })
            {
                found.OpenComponent<RouteView>(14);
                found.AddComponentParameter(15, "RouteData", ReturnRouteData(routeData));
                found.CloseComponent();
                return;
            }

            found.OpenComponent<ProgressOverlay>(16);
            found.AddComponentParameter(17, "IsBusy", true);
            found.CloseComponent();
        }));
        // Unmatched routes get a page title and an alert paragraph rendered inside EmptyLayout.
        builder.AddAttribute(18, "NotFound", (RenderFragment)(notFound =>
        {
            notFound.OpenComponent<PageTitle>(19);
            notFound.AddAttribute(20, "ChildContent", (RenderFragment)(title => title.AddContent(21, "Not found")));
            notFound.CloseComponent();
            notFound.AddMarkupContent(22, "\r\n        ");
            notFound.OpenComponent<LayoutView>(23);
            notFound.AddComponentParameter(24, "Layout", typeof(EmptyLayout));
            notFound.AddAttribute(25, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(26, "<p role=\"alert\">Sorry, there's nothing at this address.</p>")));
            notFound.CloseComponent();
        }));
        builder.CloseComponent();
    }
    
    protected override async Task OnInitializedAsync()
    {
        // Registered before PrepareAsync so later calls through the dispatcher run on this
        // component's renderer.
        InvokeDispatcher.SetDispatcher(InvokeAsync);
        // The event may be raised off the renderer, so the re-render is marshalled through
        // InvokeAsync.
        Update.UpdateServiceStateChanged += (_, _) => InvokeAsync(StateHasChanged);
        await PrepareService.PrepareAsync();
        // Without an initialized view injector, neither the installation handler nor the first
        // update check is set up.
        if (ViewInjector.IsInitialized())
        {
            var installationSelection = ViewInjector.GetInstallationSelection();
            installationSelection.SetOnNewInstallationHandler(OnNewInstallation);
            // Not awaited: the check runs on its own with CatchAndLog handling its failure, so
            // initialization continues without waiting for it.
            CheckForUpdates(installationSelection.GetInstallation()).CatchAndLog();
        }
        await base.OnInitializedAsync();
    }

    private void OnNewInstallation(ElbeRix.Flow.Client.Presenter.Values.LoginInstallation ins)
    {
        // Runs on the renderer context. Clearing the flag before the new check lets
        // OnAfterRenderAsync raise a fresh toast if this installation also has an update.
        InvokeAsync(() =>
            {
                _isShowingUpdateIsAvailable = false;
                CheckForUpdates(ins).CatchAndLog();
            })
            .CatchAndLog();
    }

    private Task CheckForUpdates(ElbeRix.Flow.Client.Presenter.Values.LoginInstallation installation)
    {
        return Update.CheckForNewVersion(installation);
    }

    /// <summary>
    /// Wraps the message in two divs carrying the toast CSS classes; AddContent writes it as text,
    /// not markup.
    /// </summary>
    private static RenderFragment BuildCustomToast(string message)  => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toastContentContainer");
            
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "toastMessage");
        builder.AddContent(4, message);
        builder.CloseElement();
            
        builder.CloseElement();
    };

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Checked after every render. The flag is set before Snackbar.Add, so later renders don't
        // stack a second toast while this one is up.
        if (!_isShowingUpdateIsAvailable && Update.UpdateIsAvailable)
        {
            var applicationString = ViewInjector.CreateApplicationStrings();
            _isShowingUpdateIsAvailable = true;
            // Set on the snackbar service's configuration, so the position also holds for
            // snackbars shown afterwards.
            Snackbar.Configuration.PositionClass = Defaults.Classes.Position.BottomCenter;
            Snackbar.Add(
                BuildCustomToast(applicationString.NewVersionAvailableUpdateText),
                Severity.Normal,
                config =>
                {
                    config.HideIcon = true;
                    config.Action = applicationString.UpdateText;
                    // The toast stays until the user acts on it; clicking its action returns the
                    // task from Update.Update.
                    config.RequireInteraction = true;
                    config.HideTransitionDuration = 200;
                    config.ShowTransitionDuration = 200;
                    config.OnClick = _ =>
                    {
                        return Update.Update();
                    };
                });           
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// Passes the route data through a method call instead of handing the lambda parameter to the route view directly.
    /// </summary>
    private RouteData ReturnRouteData(RouteData routeData) => routeData;

    /// <summary>
    /// Before the view injector is initialized the application strings aren't read, and a fixed
    /// English text is shown instead.
    /// </summary>
    private IMaybe<string> GetUpdateMessage()
    {
        if (!ViewInjector.IsInitialized())
        {
            return "Downloading update...".ToSome();
        }
        return ViewInjector.CreateApplicationStrings().DownloadingUpdateText.ToSome();
    }
}
