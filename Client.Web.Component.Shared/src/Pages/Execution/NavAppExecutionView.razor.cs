/*
 * Renders a running navigation app: the element factory turns the view model's root element into
 * child views, which are rendered in order and send their interactions back to the view model.
 * After the first render, two JavaScript modules are loaded. One reports viewport size changes
 * into EvaluateLayout. The other watches scrollable containers and calls back when one needs more
 * content. After every render the element tree is walked again to register its scrollable
 * containers with that watcher. Containers reported as exhausted are skipped until a resize clears
 * them, and the view model events subscribed before configuration are removed in Dispose.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Values;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Glossary;

namespace Client.Web.Component.Shared.Pages.Execution;

public partial class NavAppExecutionView : PresenterViewComponentBase<NavAppExecutionViewModel, INavAppExecutionView, INavAppExecutionViewPresenter>
{
    [Parameter]
    public Guid AppId { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "appVersion")]
    public string? AppVersion { get; set; }

    [Parameter, SupplyParameterFromQuery(Name = "packageId")]
    public string? PackageId { get; set; }

    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    private IJSObjectReference? _resizeInstance;
    private IJSObjectReference? _lazyScrollInstance;
    private DotNetObjectReference<NavAppExecutionView>? _componentReference;
    /// <summary>
    /// Ids of scroll containers that the view model reported as having no more content. They are
    /// unobserved instead of observed on each render, and the set is emptied on viewport resize so
    /// every container is watched again.
    /// </summary>
    private readonly HashSet<string> _exhaustedContainers = new();

    [Inject]
    private SingleTranslationResolver<INavAppExecutionViewStrings> NavAppExecutionViewStrings { get; set; } = default!;

    [Inject]
    private IJSRuntime Js { get; set; } = default!;

    [Inject]
    private INavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    private NavAppElementViewFactory NavAppElementViewFactory { get; set; } = default!;

    [Inject]
    private IViewInjector ViewInjector { get; set; } = default!;

    /// <summary>
    /// Views are rebuilt from the current root element on every render, with sequence numbers
    /// counting up from 0 in view order, so the same position keeps the same sequence number
    /// between renders.
    /// </summary>
    private RenderFragment RootViewsFragment => builder =>
    {
        if (ComponentViewModel.RootElement is null)
        {
            return;
        }

        var views = NavAppElementViewFactory.CreateViews(ComponentViewModel.RootElement, new NavAppViewContext
        {
            Dispatch = ComponentViewModel.ReportInteraction
        });

        var sequence = 0;
        foreach (var element in views)
        {
            builder.AddContent(sequence++, element.Render());
        }
    };

    /// <summary>
    /// Start parameters are built only when both query values parse as GUIDs. For example, if
    /// appVersion is present but packageId is absent or malformed, the presenter is requested with
    /// null.
    /// </summary>
    protected override NavAppExecutionViewModel ResolveViewModel()
    {
        NavAppExecutionStartParameters? executionStartParameters = default;
        if (Guid.TryParse(AppVersion, out var parsedAppVersion) && Guid.TryParse(PackageId, out var parsedPackageId))
        {
            var appVersionReference = new AppVersionReference(new AppId(AppId), new AppVersion(parsedAppVersion));
            var applicationPackageId = new ApplicationPackageId(parsedPackageId);
            executionStartParameters = new NavAppExecutionStartParameters(appVersionReference, applicationPackageId);
        }

        return new NavAppExecutionViewModel(ViewInjector.GetNavAppExecutionViewPresenter(executionStartParameters));
    }

    /// <summary>
    /// Each subscription here is matched by a removal in Dispose.
    /// </summary>
    protected override void BeforeEnrolConfiguration()
    {
        ComponentViewModel.PropertyChanged += OnPropertyChanged;
        ComponentViewModel.TransitionedToPreviousView += OnTransitionedToPreviousView;
        ComponentViewModel.ScrollableContentExhausted += OnScrollableContentExhausted;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // The JavaScript setup runs once, while the scroll registration below runs after every
        // render.
        if (firstRender)
        {
            _module = await Js.ImportModule("./_content/Client.Web.Component.Shared/WindowResizeListener.js");
            if (_module.TryGetValue(out var jsModule))
            {
                _componentReference = DotNetObjectReference.Create(this);
                _resizeInstance = await jsModule.InvokeAsync<IJSObjectReference>(
                    "initialize",
                    NavAppLayoutContainerId,
                    _componentReference,
                    nameof(OnViewportResize));
            }

            // This reuses the reference made for the resize listener, or creates one when that
            // module import yielded nothing, so the scroll module always gets a callback target.
            _componentReference ??= DotNetObjectReference.Create(this);
            var lazyListenerModule = await Js.InvokeAsync<IJSObjectReference>(
                "import",
                "./_content/Client.Web.Component.Shared/NavAppLazyScroll.js");
            _lazyScrollInstance = await lazyListenerModule.InvokeAsync<IJSObjectReference>(
                "create",
                _componentReference,
                nameof(RequestScrollableExtensionFromJs));
        }

        // Running this after every render means containers that appear in later renders are
        // observed too.
        await ObserveScrollableContainers();
    }

    private async Task ObserveScrollableContainers()
    {
        // Nothing is registered before the scroll watcher exists or while the view model has no
        // root element.
        if (_lazyScrollInstance is null || ComponentViewModel.RootElement is null)
        {
            return;
        }

        var scrollables = new List<ScrollableContainerElementInstance>();
        CollectScrollables(ComponentViewModel.RootElement, scrollables);

        foreach (var container in scrollables)
        {
            // Exhausted containers are unobserved again on each render instead of being observed.
            if (_exhaustedContainers.Contains((string)container.Id))
            {
                await _lazyScrollInstance.InvokeVoidAsync("unobserve", container.Id);
                continue;
            }

            // The element id, the DOM id derived from it, and the scroll axis name are passed so
            // the script can match callbacks to elements.
            await _lazyScrollInstance.InvokeVoidAsync(
                "observe",
                container.Id,
                ScrollableContainerElementView.ScrollContainerDomId((string)container.Id),
                container.ScrollAxis.ToString());
        }
    }

    /// <summary>
    /// Depth-first pre-order walk: scrollables are added before their children, so nested
    /// scrollables are found as well. Element types not listed end the recursion.
    /// </summary>
    private static void CollectScrollables(IElementInstance element, List<ScrollableContainerElementInstance> result)
    {
        switch (element)
        {
            case ScrollableContainerElementInstance scrollable:
                result.Add(scrollable);
                foreach (var child in scrollable.Children)
                {
                    CollectScrollables(child, result);
                }
                break;
            case ContainerElementInstance container:
                foreach (var child in container.Children)
                {
                    CollectScrollables(child, result);
                }
                break;
            case RepeaterElementInstance repeater:
                foreach (var child in repeater.Children)
                {
                    CollectScrollables(child, result);
                }
                break;
        }
    }

    [JSInvokable]
    public void OnViewportResize(int width, int height)
    {
        // Clearing the set first lets every container be observed again on the render that follows
        // the new layout.
        _exhaustedContainers.Clear();
        ComponentViewModel.EvaluateLayout(width, height);
    }

    [JSInvokable]
    public void RequestScrollableExtensionFromJs(NavAppElementId scrollContainerId)
    {
        // The JavaScript id is handed to the view model unchanged, which decides how to extend
        // that container.
        ComponentViewModel.RequestScrollableExtension(scrollContainerId);
    }

    private void OnScrollableContentExhausted(object? sender, NavAppElementId scrollContainerId)
    {
        // The id is recorded so later renders keep it unobserved, and observation also stops at
        // once.
        _exhaustedContainers.Add((string)scrollContainerId);
        _lazyScrollInstance?.InvokeVoidAsync("unobserve", scrollContainerId);
    }

    private string TextColorStyle => $"color: {GetTextColor()}";
    private string BackButtonStyle => $"margin-left: 0; color: {GetTextColor()};";

    private const string NavAppLayoutContainerId = "nc-navapp-layout-container";
    private const string BasePlateStyle = "position: relative; width: 100%; height: 100%; overflow: hidden;";

    /// <summary>
    /// InvokeAsync runs the re-render on the renderer's context even when the change is raised
    /// elsewhere.
    /// </summary>
    private void OnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        InvokeAsync(StateHasChanged);
    }

    private async void OnTransitionedToPreviousView(object? __, EventArgs ___)
    {
        await InvokeAsync(NavigationManager.Backwards);
    }

    private string GetTextColor()
    {
        return ColorHelper.Instance.GetContrastRgbColor(ComponentViewModel.BannerColor.ToWebColor());
    }

    /// <summary>
    /// The contrast color of the given color is used for the text and, at 12% opacity, for the
    /// toggle background. For example, a contrast of 255,255,255 gives rgba(255,255,255, 0.12). The
    /// background itself comes from BannerColor, not from the argument.
    /// </summary>
    private string BannerColorStyle(string color)
    {
        var contrastColor = ColorHelper.Instance.GetContrastColorCode(color);
        var backgroundColor = $"rgba({contrastColor.Red},{contrastColor.Green},{contrastColor.Blue}, 0.12)";
        var webColor = contrastColor.ToWebColor();

        return $"background-color: {ComponentViewModel.BannerColor.ToWebColor()}; color: {webColor}; --button-toggle-background: {backgroundColor}";
    }

    /// <summary>
    /// Handlers are detached first so no event reaches a disposed component, then the JavaScript
    /// instances are told to dispose, and the .NET reference is released last.
    /// </summary>
    public override void Dispose()
    {
        ComponentViewModel.PropertyChanged -= OnPropertyChanged;
        ComponentViewModel.TransitionedToPreviousView -= OnTransitionedToPreviousView;
        ComponentViewModel.ScrollableContentExhausted -= OnScrollableContentExhausted;
        _resizeInstance?.InvokeVoidAsync("dispose");
        _lazyScrollInstance?.InvokeVoidAsync("dispose");
        _componentReference?.Dispose();
        base.Dispose();
    }
}
