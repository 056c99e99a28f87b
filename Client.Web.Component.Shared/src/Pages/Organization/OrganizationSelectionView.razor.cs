/*
 * Renders an organization picker: a sign-out button, a heading, an optional search field and one
 * card per organization held by the view model. The view model is built from a presenter in
 * ResolveViewModel, and this component subscribes to its property-change and transition events.
 * Those events trigger re-renders or navigation, and Dispose removes the subscriptions and the
 * keyboard connection. Card clicks, search text and sign-out are forwarded to the view model,
 * which decides the next step and raises a transition event. A NavigationLock cancels internal
 * navigation and logs out when there is no session, unless the navigation manager says to skip
 * that check.
 */
using System.ComponentModel;
using System.Linq;
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using static System.String;

namespace Client.Web.Component.Shared.Pages.Organization;

public class OrganizationSelectionView
    : PresenterViewComponentBase<OrganizationViewModel, IOrganizationView, IOrganizationViewPresenter>, IKeyListener
{
    [Inject]
    private IThemeManager ThemeManager { get; set; } = null!;

    [Inject]
    private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;
    
    [Inject]
    private IOrganizationViewStrings OrganizationViewStrings { get; set; } = null!;

    [Inject]
    private IViewInjector ViewInjector { get; set; } = null!;

    [Inject]
    private KeyEventService KeyEventService { get; set; } = null!;

    [Inject]
    private SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; set; } = null!;

    [Inject]
    private INavigationManager NavigationManager { get; set; } = null!;
    
    private EnvironmentOrganizationSearchField? _organizationSearchField;

    private Guid? _connectionId;

    /// <summary>
    /// Falls back to an empty sequence when OrganizationCollection holds no value, so the list then
    /// renders with no cards instead of failing.
    /// </summary>
    private IEnumerable<ElbeRix.Flow.Client.Presenter.Org.Organization> Organizations =>
        ComponentViewModel.OrganizationCollection
            .Select(x => x.Organizations)
            .Otherwise(Enumerable.Empty<ElbeRix.Flow.Client.Presenter.Org.Organization>);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The render tree is built by hand, so each sequence number must stay fixed for its source
        // position; Blazor diffs by these numbers, and renumbering them can mismatch components
        // between renders.
        builder.OpenComponent<NavigationLock>(0);
        builder.AddComponentParameter(1, "OnBeforeInternalNavigation",
            EventCallback.Factory.Create<LocationChangingContext>(this, HandleInternalNavigation));
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "navBarOrganization");
        builder.OpenComponent<MudButton>(5);
        builder.AddComponentParameter(6, "Variant", Variant.Text);
        builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.OpenComponent<MudText>(9);
            buttonBuilder.AddComponentParameter(10, "Color", Color.Primary);
            buttonBuilder.AddComponentParameter(11, "Style", "white-space: normal");
            buttonBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(13, OrganizationViewStrings.SignOut);
            }));
            buttonBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "singleSelector");
        builder.OpenComponent<MudText>(17);
        builder.AddComponentParameter(18, "Typo", Typo.h4);
        builder.AddComponentParameter(19, "Style", "width: 100%");
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(21, OrganizationViewStrings.SelectOrganizationText);
        }));
        builder.CloseComponent();

        // When the view model is not searchable, sequences 22 to 27 are skipped and
        // _organizationSearchField is never captured.
        if (ComponentViewModel.IsSearchable)
        {
            builder.OpenElement(22, "div");
            builder.OpenComponent<EnvironmentOrganizationSearchField>(23);
            builder.AddComponentParameter(24, "SearchHint", HomeViewStrings.Strings.SearchHint);
            builder.AddComponentParameter(25, "SearchBarClassDesktop", "searchBarDesktop");
            builder.AddComponentParameter(26, "OnTextChanged",
                EventCallback.Factory.Create<string>(this, OnSearchTextChanged));
            // The captured reference is what OnKeyDown uses to focus the field; it is null before
            // the first render or when search is hidden, hence the null-conditional call there.
            builder.AddComponentReferenceCapture(27,
                value => _organizationSearchField = (EnvironmentOrganizationSearchField)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "singleSelectorList");
        // All cards share sequence 30 and carry no key, so Blazor matches cards by position when
        // the filtered list changes.
        foreach (var organization in Organizations)
        {
            builder.OpenComponent<OrganizationSelectionCard>(30);
            builder.AddComponentParameter(31, "Logo", organization.GetLogo());
            builder.AddComponentParameter(32, "OnClick",
                EventCallback.Factory.Create(this, () => OnOrganizationSelected(organization.Id)));
            builder.AddComponentParameter(33, "Title", organization.Name);
            // Every card gets the same Receiver, so one Publish call in OnPropertyChanged reaches
            // all rendered cards at once.
            builder.AddComponentParameter(34, "OnForceImage", (ISubscriber)_receiver);
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override OrganizationViewModel ResolveViewModel()
    {
        var vm = new OrganizationViewModel(ViewInjector.CreateOrganizationViewPresenter());
        // These three subscriptions are removed again in Dispose; adding a new one here needs a
        // matching removal there.
        vm.PropertyChanged += OnPropertyChanged;
        vm.TransitionedToHomeView += OnTransitionToHomeView;
        vm.TransitionedToEnvironmentSelector += OnTransitionToEnvironmentSelector;
        return vm;
    }
    
    protected override async Task OnInitializedAsync()
    {
        // The current theme is applied before the base initialization runs.
        await ChangeTheme(ThemeManager.GetCurrentTheme());

        await base.OnInitializedAsync();
    }
    
    /// <summary>
    /// Raised by the view model, possibly outside the renderer's context, so the re-render is
    /// marshalled through InvokeAsync. Cards are signalled only for OrganizationCollection or
    /// SearchResult changes, while any property change triggers a re-render.
    /// </summary>
    private async void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(OrganizationViewModel.OrganizationCollection) or 
            nameof(OrganizationViewModel.SearchResult))
        {
            _receiver.Publish();
        }
        
        await InvokeAsync(StateHasChanged);
    }
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Connecting only on the first render keeps a single key connection; its id is kept so
            // Dispose can disconnect it.
            _connectionId = KeyEventService.Connect(this, 1);
        }
        
        await base.OnAfterRenderAsync(firstRender);
    }
    
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Single-character keys are lowercased so that "F" and "f" match; named keys such as
        // "Enter" pass through unchanged.
        var downKey = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;

        if (downKey == "f")
        {
            // Focus happens only with both Ctrl and Alt held.
            if (args is { AltKey: true, CtrlKey: true })
            {
                _organizationSearchField?.FocusSearchField();
            }

            // Any "f" press is reported as handled, with or without modifiers; other keys return
            // false.
            return ValueTask.FromResult(true);
        }
        
        return ValueTask.FromResult(false);
    }

    private Task HandleInternalNavigation(LocationChangingContext context)
    {
        // Navigation passes when the manager asks to skip this check once, or when a session still
        // exists.
        if (NavigationManager.SkipNextTransitionCheck()) return Task.CompletedTask;
        if (ViewInjector.HasSession()) return Task.CompletedTask;
        
        // Otherwise the navigation is cancelled and the sign-out flow is started in its place.
        context.PreventNavigation();
        Logout();

        return Task.CompletedTask;
    }
    
    private void OnOrganizationSelected(OrganizationId id)
    {
        ComponentViewModel.OnOrganizationSelected(id);
    }
    
    private void Logout()
    {
        ComponentViewModel.OnLogOut();
    }
    
    /// <summary>
    /// The event may arrive outside the renderer's context, so navigation is dispatched through
    /// InvokeAsync.
    /// </summary>
    private async void OnTransitionToHomeView(object? _, EventArgs __)
    {
        await InvokeAsync(() =>
        {
            NavigationManager.NavigateToHome();
        });
    }

    private async void OnTransitionToEnvironmentSelector(object? _, OrganizationId organizationId)
    {
        await InvokeAsync(() =>
        {
            NavigationManager.NavigateToEnvironments(organizationId);
        });
    }
    
    private string _searchedText = Empty;

    private void OnSearchTextChanged(string searchedText)
    {
        // Repeated identical text is ignored, so the view model searches only when the text
        // actually changes; the initial value is an empty string.
        if (_searchedText.Equals(searchedText)) return;
        _searchedText = searchedText;
        ComponentViewModel.OnOrganizationSearch(_searchedText);
    }
    
    private readonly Receiver _receiver = new();

    public override void Dispose()
    {
        base.Dispose();
        ComponentViewModel.TransitionedToHomeView -= OnTransitionToHomeView;
        ComponentViewModel.TransitionedToEnvironmentSelector -= OnTransitionToEnvironmentSelector;
        ComponentViewModel.PropertyChanged -= OnPropertyChanged;
        
        // There is no connection to remove if the component is disposed before its first render.
        if (_connectionId.HasValue)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }
    }
    
    private async ValueTask ChangeTheme(Theme theme)
    {
        await ThemeScriptHelper.ChangeTheme(theme);
    }
}
