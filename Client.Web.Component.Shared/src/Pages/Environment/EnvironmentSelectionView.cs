/*
 * Renders a page for choosing an environment within the organization given by OrganizationId, with
 * an optional search box, a logout button and, when there are several organizations, a button back
 * to the organization list. The view model wraps a presenter that ViewInjector supplies for that
 * organization. The view model's PropertyChanged and transition events are routed through
 * InvokeAsync to re-render or navigate. A NavigationLock sends every internal navigation through
 * HandleInternalNavigation. Key presses arrive through KeyEventService once the first render has
 * connected this component, and Dispose undoes the event subscriptions and that connection.
 */
using System.ComponentModel;
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Organization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Env;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using Theme = ElbeRix.Flow.Client.Presenter.Shared.Theme;

namespace Client.Web.Component.Shared.Pages.Environment;

/// <summary>
/// Implements IKeyListener so that KeyEventService can deliver key presses to OnKeyDown once
/// Connect has registered this instance.
/// </summary>
public class EnvironmentSelectionView : PresenterViewComponentBase<EnvironmentViewModel, IEnvironmentView,
    IEnvironmentViewPresenter>, IKeyListener
{
    [Inject] private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;

    [Inject] private SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; set; } = null!;

    [Inject] private IViewInjector ViewInjector { get; set; } = null!;

    [Inject] private IThemeManager ThemeManager { get; set; } = null!;

    [Inject] private INavigationManager NavigationManager { get; set; } = null!;

    [Inject] private IEnvironmentViewStrings EnvironmentViewStrings { get; set; } = null!;

    [Inject] private KeyEventService KeyEventService { get; set; } = null!;

    /// <summary>
    /// Read only in ResolveViewModel, where it selects which presenter ViewInjector returns.
    /// </summary>
    [Parameter] public OrganizationId OrganizationId { get; set; }
    /// <summary>
    /// Set by the reference capture only when IsSearchable renders the search field; otherwise it
    /// stays null, which is why OnKeyDown uses the null-conditional call.
    /// </summary>
    private EnvironmentOrganizationSearchField _environmentSearchField;

    /// <summary>
    /// Holds the latest text from the search field, which is passed straight on to the view model's
    /// search.
    /// </summary>
    private string _searchedText = string.Empty;
    
    /// <summary>
    /// Maps the view model's collection to its environments and falls back to an empty sequence
    /// through Otherwise, so the render loop yields no cards instead of failing when there is
    /// nothing to show.
    /// </summary>
    private IEnumerable<ElbeRix.Flow.Client.Presenter.Env.Environment> Environments =>
        ComponentViewModel.EnvironmentCollection.Select(x => x.Environments).Otherwise(Enumerable.Empty<ElbeRix.Flow.Client.Presenter.Env.Environment>);

    /// <summary>
    /// Stays null until the first render connects to KeyEventService; Dispose disconnects only when
    /// it has a value.
    /// </summary>
    private Guid? _connectionId;
    
   protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
   {
       // Hooks HandleInternalNavigation into every internal navigation attempt for as long as this
       // component is rendered.
       __builder.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavigationLock>(0);
       __builder.AddComponentParameter(1, "OnBeforeInternalNavigation", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Routing.LocationChangingContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Routing.LocationChangingContext>((object)this, new System.Func<Microsoft.AspNetCore.Components.Routing.LocationChangingContext, System.Threading.Tasks.Task>(this.HandleInternalNavigation))));
       __builder.CloseComponent();
       __builder.AddMarkupContent(2, "\r\n");
       __builder.OpenElement(3, "div");
       __builder.AddAttribute(4, "class", "navBarEnvironment");
       __builder.OpenElement(5, "div");
       // The button back to organizations is rendered only when the view model reports more than
       // one organization.
       if (this.ComponentViewModel.HasManyOrganizations)
       {
           __builder.OpenComponent<MudBlazor.MudButton>(6);
           __builder.AddComponentParameter(7, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Action(this.NavigateToOrganizations))));
           __builder.AddComponentParameter(8, "StartIcon", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.41-1.41L7.83 13H20v-2z\"/>"));
           __builder.AddComponentParameter(9, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Text));
           __builder.AddComponentParameter(10, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
           __builder.AddAttribute(11, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
               __builder2.AddContent(12, this.EnvironmentViewStrings.OrganizationsText);
           }
           ));
           __builder.CloseComponent();
       }
       __builder.CloseElement();
       __builder.AddMarkupContent(13, "\r\n    ");
       __builder.OpenElement(14, "div");
       __builder.OpenComponent<MudBlazor.MudButton>(15);
       __builder.AddComponentParameter(16, "Variant", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(MudBlazor.Variant.Text));
       // Clicking this button runs Logout, which hands the request to the view model.
       __builder.AddComponentParameter(17, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Action(this.Logout))));
       __builder.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
           __builder2.OpenComponent<MudBlazor.MudText>(19);
           __builder2.AddComponentParameter(20, "Color", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
           __builder2.AddComponentParameter(21, "Style", (object)"white-space: normal");
           __builder2.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3) => {
               __builder3.AddContent(23, this.EnvironmentViewStrings.Logout);
           }
           ));
           __builder2.CloseComponent();
       }
       ));
       __builder.CloseComponent();
       __builder.CloseElement();
       __builder.CloseElement();
       __builder.AddMarkupContent(24, "\r\n");
       __builder.OpenElement(25, "div");
       __builder.AddAttribute(26, "class", "singleSelector");
       __builder.OpenComponent<MudBlazor.MudText>(27);
       __builder.AddComponentParameter(28, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h4));
       __builder.AddComponentParameter(29, "Style", (object)"width: 100%");
       __builder.AddAttribute(30, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) => {
           __builder2.AddContent(31, this.EnvironmentViewStrings.SelectEnvironmentText);
       }
       ));
       __builder.CloseComponent();
       // The search field and its captured reference exist only while IsSearchable is true.
       if (this.ComponentViewModel.IsSearchable)
       {
           __builder.OpenElement(32, "div");
           __builder.OpenComponent<Client.Web.Component.Shared.Pages.Organization.EnvironmentOrganizationSearchField>(33);
           __builder.AddComponentParameter(34, "SearchHint", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.HomeViewStrings.Strings.SearchHint));
           __builder.AddComponentParameter(35, "SearchBarClassDesktop", (object)"searchBarDesktop");
           __builder.AddComponentParameter(36, "OnTextChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, new System.Action<string>(this.OnSearchTextChanged))));
           __builder.AddComponentReferenceCapture(37, (__value) => {
               this._environmentSearchField = (Client.Web.Component.Shared.Pages.Organization.EnvironmentOrganizationSearchField)__value;
           }
           );
           __builder.CloseComponent();
           __builder.CloseElement();
       }
       __builder.OpenElement(38, "div");
       __builder.AddAttribute(39, "class", "singleSelectorList");
       // Each foreach iteration has its own environment variable, so every card's click lambda
       // passes that card's own Id rather than the last one.
       foreach (var environment in this.Environments)
       {
           __builder.OpenComponent<Client.Web.Component.Shared.Components.EnvironmentSelectionCard>(40);
           __builder.AddComponentParameter(41, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create((object)this, (System.Action)(() => 
           {
               this.OnEnvironmentSelected(environment.Id);
           }
           ))));
           __builder.AddComponentParameter(42, "Title", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(environment.Name));
           __builder.AddComponentParameter(43, "Type", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(environment.Type));
           __builder.CloseComponent();
       }
       __builder.CloseElement();
       __builder.CloseElement();
   }

    protected override EnvironmentViewModel ResolveViewModel()
    {
        // Builds the view model around the presenter for OrganizationId and subscribes three
        // handlers; Dispose removes the same three so the view model no longer calls back into a
        // disposed component.
        var viewModel = new EnvironmentViewModel(ViewInjector.GetEnvironmentViewPresenter(OrganizationId));
        viewModel.PropertyChanged += OnPropertyChanged;
        viewModel.TransitionedToHomeView += OnTransitionToHomeView;
        viewModel.TransitionedToOrganizationSelectorView += OnTransitionToOrganizationView;
        return viewModel;
    }

    protected override async Task OnInitializedAsync()
    {
        // Applies the theme that ThemeManager currently reports before the base initialization
        // runs.
        await ChangeTheme(ThemeManager.GetCurrentTheme());
        await base.OnInitializedAsync();
    }
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Connects only on the first render, so repeated renders do not register further
            // connections; the returned id is kept so that Dispose can disconnect it.
            _connectionId = KeyEventService.Connect(this, 1);
        }
        await base.OnAfterRenderAsync(firstRender);
    }
    
    private Task HandleInternalNavigation(LocationChangingContext context)
    {
        // When the navigation manager asks to skip this check, the navigation goes ahead
        // untouched.
        if (NavigationManager.SkipNextTransitionCheck())
        {
            return Task.CompletedTask;
        }
        
        // With no session and at most one history entry, for example a count of 1, the navigation
        // is cancelled and the user is logged out instead. With a count of 2 or with a live
        // session, it proceeds.
        if (!ViewInjector.HasSession() && NavigationManager.GetHistory().Count <= 1)
        {
            context.PreventNavigation();
            Logout();
        }

        return Task.CompletedTask;
    }

    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Lowercases only single-character keys, so "F" typed with Shift or Caps Lock matches "f",
        // while named keys such as "Escape" keep their exact spelling.
        var key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;
        if (key == "f")
        {
            // Only Ctrl+Alt+F moves focus to the search field, yet every "f" press returns true,
            // whatever its modifiers; all other keys return false.
            if (args is { AltKey: true, CtrlKey: true })
            {
                _environmentSearchField?.FocusSearchField();
            }
            return ValueTask.FromResult(true);
        }
        return ValueTask.FromResult(false);
    }
    
    /// <summary>
    /// Invoked from each environment card's click, passing that card's Id to the view model.
    /// </summary>
    public void OnEnvironmentSelected(EnvironmentId id)
    {
        ComponentViewModel.SelectEnvironment(id);
    }

    /// <summary>
    /// Called by the logout button and by HandleInternalNavigation when it blocks a navigation.
    /// </summary>
    private void Logout()
    {
        ComponentViewModel.OnLogOut();
    }
    
    /// <summary>
    /// Used by the organizations button and by the view model's transition event.
    /// </summary>
    private void NavigateToOrganizations()
    {
        NavigationManager.NavigateToOrganizations();
    }

    /// <summary>
    /// The transition events are view model callbacks, so navigation is dispatched through
    /// InvokeAsync onto the component's renderer context.
    /// </summary>
    private async void OnTransitionToOrganizationView(object? _, EventArgs __)
    {
        await InvokeAsync(NavigateToOrganizations);
    }

    /// <summary>
    /// Navigates home on the renderer context when the view model signals the transition to the
    /// home view.
    /// </summary>
    private async void OnTransitionToHomeView(object? _, EventArgs __)
    {
        await InvokeAsync(() =>
        {
            NavigationManager.NavigateToHome();
        });
    }

    /// <summary>
    /// The text is forwarded unchanged; any filtering is left to the view model, and the resulting
    /// property changes trigger re-renders.
    /// </summary>
    private void OnSearchTextChanged(string searchedText)
    {
        _searchedText = searchedText;
        ComponentViewModel.OnEnvironmentSearch(_searchedText);
    }

    /// <summary>
    /// Any property change of the view model triggers a full re-render, marshalled through
    /// InvokeAsync because the event can be raised outside the render context.
    /// </summary>
    private async void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        await InvokeAsync(StateHasChanged);
    }

    public override void Dispose()
    {
        // Undoes every subscription made in ResolveViewModel and releases the key listener
        // connection only if OnAfterRenderAsync created one.
        base.Dispose();
        ComponentViewModel.PropertyChanged -= OnPropertyChanged;
        ComponentViewModel.TransitionedToHomeView -= OnTransitionToHomeView;
        ComponentViewModel.TransitionedToOrganizationSelectorView -= OnTransitionToOrganizationView;
        if (_connectionId != null)
        {
            KeyEventService.Disconnect(_connectionId!.Value);
        }
    }

    /// <summary>
    /// Awaits the helper so that OnInitializedAsync does not continue until the theme change has
    /// completed.
    /// </summary>
    private async ValueTask ChangeTheme(Theme theme)
    {
        await ThemeScriptHelper.ChangeTheme(theme);
    }
}
