/*
 * Renders the login page by hand with a RenderTreeBuilder: a navigation lock, a busy overlay, a
 * heading, the logo, an optional radio group for choosing an installation, and a sign-in button
 * wired to the view model's Login. The view model drives the page. Its property changes trigger a
 * re-render, and its transition events navigate to organizations, environments or home, each
 * marshalled through InvokeAsync. Handlers are attached in BeforeEnrolConfiguration and detached
 * in Dispose. When the JS runtime is not in-process, the page registers as a key listener after
 * the first render, and typing the hidden phrase with Shift held toggles the installation radio
 * group.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Flow.Client.Presenter.Values;
using Microsoft.JSInterop;

namespace Client.Web.Component.Shared.Pages.Login;

[Route("/client/login")]
public class Login :
    PresenterViewComponentBase<LoginViewModel, ILoginView, ILoginViewPresenter>,
    IKeyListener
{
    /// <summary>
    /// Each character must be typed in order with Shift held, and keys are compared lower-cased;
    /// for example Shift+E, Shift+N, Shift+V toggles the selector.
    /// </summary>
    private const string HiddenKeyPhrase = "env";
    /// <summary>
    /// Position in HiddenKeyPhrase of the next expected character; it stays within 0 to Length-1
    /// because OnKeyDown wraps it to 0 after the last character.
    /// </summary>
    private int _hiddenKeystrokeIndex;

    
    /// <summary>
    /// Only OnKeyDown changes this; while it is false the radio group is left out of the render
    /// tree entirely.
    /// </summary>
    private bool _showInstallationSelection;
    /// <summary>
    /// Stays null until a key listener is connected, so Dispose disconnects only when a connection
    /// was actually made.
    /// </summary>
    private Guid? _connectionId;
    
    
    [Inject]
    private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;
    
    [Inject]
    private KeyEventService KeyEventService { get; set; } = null!;
    

    private bool IsBusy => ComponentViewModel.IsBusy;
    
    
    [Inject]
    private INavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Reading gives the enum default when the view model holds null; writing also calls ChangePort
    /// so the port follows the chosen installation.
    /// </summary>
    private LoginInstallation Installation
    {
        get => ComponentViewModel.LoginInstallation.GetValueOrDefault();

        set
        {
            ComponentViewModel.LoginInstallation = value;
            ComponentViewModel.ChangePort(value);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With this handler in place, every internal navigation passes through
        // HandleInternalNavigation first.
        builder.OpenComponent<NavigationLock>(0);
        builder.AddComponentParameter(1, nameof(NavigationLock.OnBeforeInternalNavigation),
            EventCallback.Factory.Create<LocationChangingContext>(this, HandleInternalNavigation));
        builder.CloseComponent();

        builder.OpenComponent<ProgressOverlay>(3);
        builder.AddComponentParameter(4, "IsBusy", IsBusy);
        builder.CloseComponent();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "appSignIn");

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, nameof(MudText.Typo), Typo.h4);
        builder.AddComponentParameter(10, nameof(MudText.ChildContent),
            (RenderFragment)(content => content.AddContent(11, "Welcome to")));
        builder.CloseComponent();

        builder.OpenComponent<LoginLogoComponent>(13);
        builder.CloseComponent();

        if (_showInstallationSelection)
        {
            // Sequence numbers 14 to 44 belong to this conditional block; each radio takes six
            // consecutive numbers from its base (18, 25, 32, 39), so frames stay stable across
            // renders.
            builder.OpenComponent<MudRadioGroup<LoginInstallation>>(14);
            builder.AddComponentParameter(15, nameof(MudRadioGroup<LoginInstallation>.Value), Installation);
            builder.AddComponentParameter(16, nameof(MudRadioGroup<LoginInstallation>.ValueChanged),
                EventCallback.Factory.Create<LoginInstallation>(this, value => Installation = value));
            builder.AddComponentParameter(17, nameof(MudRadioGroup<LoginInstallation>.ChildContent),
                (RenderFragment)(radios =>
                {
                    AddInstallationRadio(radios, 18, LoginInstallation.Trunk, "Trunk");
                    AddInstallationRadio(radios, 25, LoginInstallation.QA, "QA");
                    AddInstallationRadio(radios, 32, LoginInstallation.Stage, "Stage");
                    AddInstallationRadio(radios, 39, LoginInstallation.Live, "Live");
                }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(45);
        builder.AddComponentParameter(46, nameof(MudButton.Color), Color.Primary);
        builder.AddComponentParameter(47, nameof(MudButton.Variant), Variant.Filled);
        builder.AddComponentParameter(48, nameof(MudButton.OnClick),
            EventCallback.Factory.Create<MouseEventArgs>(this, ComponentViewModel.Login));
        builder.AddComponentParameter(49, nameof(MudButton.ChildContent),
            (RenderFragment)(content => content.AddContent(50, "Sign In")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Uses the numbers sequence through sequence+5, so callers must space their bases at least six
    /// apart to keep sequence numbers from colliding.
    /// </summary>
    private static void AddInstallationRadio(RenderTreeBuilder builder, int sequence, LoginInstallation value, string text)
    {
        builder.OpenComponent<MudRadio<LoginInstallation>>(sequence);
        builder.AddComponentParameter(sequence + 1, nameof(MudRadio<LoginInstallation>.Value), value);
        builder.AddComponentParameter(sequence + 2, nameof(MudRadio<LoginInstallation>.Color), Color.Primary);
        builder.AddComponentParameter(sequence + 3, nameof(MudRadio<LoginInstallation>.UncheckedColor), (Color?)Color.Default);
        builder.AddComponentParameter(sequence + 4, nameof(MudRadio<LoginInstallation>.ChildContent),
            (RenderFragment)(content => content.AddContent(sequence + 5, text)));
        builder.CloseComponent();
    }
    
    protected override void BeforeEnrolConfiguration()
    {
        NavigationManager.ResetHistory();
        
        ComponentViewModel.PropertyChanged += OnPropertyChanged;
        ComponentViewModel.TransitionedToOrganizationSelectorView += OnTransitionedToOrganizationSelectorView;
        ComponentViewModel.TransitionedToEnvironmentSelector += OnTransitionedToEnvironmentSelector;
        ComponentViewModel.TransitionedToHomeView += OnTransitionedToHomeView;
    }

    protected override async Task OnInitializedAsync()
    {
        await ThemeScriptHelper.ChangeThemeFromStorage();

        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Connects only once, on the first render, and only when the runtime is not in-process.
        if (firstRender && JsRuntime is not IJSInProcessRuntime)
        {
            _connectionId = KeyEventService.Connect(this, 1);
        }

        // The theme from storage is applied again after every render, in addition to the call
        // during initialization.
        await ThemeScriptHelper.ChangeThemeFromStorage();
        await base.OnAfterRenderAsync(firstRender);
    }

    private Task HandleInternalNavigation(LocationChangingContext context)
    {
        // A navigation goes through only when NavigationManager says the next transition check
        // should be skipped; every other internal navigation is cancelled.
        if (NavigationManager.SkipNextTransitionCheck())
        {
            return Task.CompletedTask;
        }

        context.PreventNavigation();
        return Task.CompletedTask;
    }
    
    /// <summary>
    /// InvokeAsync runs the navigation on the component's dispatcher, whichever thread raised the
    /// event; the other handlers below follow the same pattern.
    /// </summary>
    private async void OnTransitionedToEnvironmentSelector(object _, OrganizationId id)
    {
        await InvokeAsync(() => NavigationManager.NavigateToEnvironments(id));
    }

    private async void OnPropertyChanged(object b, EventArgs _)
    {
        await InvokeAsync(StateHasChanged);
    }
    
    private async void OnTransitionedToOrganizationSelectorView(object b, EventArgs _)
    {
        await InvokeAsync(() => NavigationManager.NavigateToOrganizations());
    }

    private async void OnTransitionedToHomeView(object b, EventArgs _)
    {
        await InvokeAsync(() => NavigationManager.NavigateToHome());
    }
    
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Auto-repeated keydowns are ignored without touching the index, so holding a key can
        // neither advance nor reset the phrase.
        if (args.Repeat)
        {
            return new ValueTask<bool>(true);
        }

        // Single-character keys are lower-cased so the upper case produced by Shift still matches
        // the phrase; named keys are kept as they are.
        var key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;

        // Trace: the index starts at 0, Shift+E gives "e" and moves it to 1, Shift+N moves it to
        // 2, and Shift+V at the last index toggles the selector and wraps back to 0.
        if (key == HiddenKeyPhrase[_hiddenKeystrokeIndex].ToString() && args.ShiftKey)
        {
            if (_hiddenKeystrokeIndex == HiddenKeyPhrase.Length - 1)
            {
                _showInstallationSelection = !_showInstallationSelection;
                // Re-renders right away so the radio group appears or disappears.
                StateHasChanged();
            }

            _hiddenKeystrokeIndex = _hiddenKeystrokeIndex == HiddenKeyPhrase.Length - 1 ? 0 : _hiddenKeystrokeIndex + 1;
            
            return new ValueTask<bool>(true);
        }

        // Any key that does not match, or a matching key typed without Shift, restarts the phrase
        // from its first character.
        _hiddenKeystrokeIndex = 0;

        return new ValueTask<bool>(true);
    }

    /// <summary>
    /// Detaches the same four view model handlers that BeforeEnrolConfiguration attached, and
    /// releases the key listener only if one was connected.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        ComponentViewModel.PropertyChanged -= OnPropertyChanged;
        ComponentViewModel.TransitionedToHomeView -= OnTransitionedToHomeView;
        ComponentViewModel.TransitionedToOrganizationSelectorView -= OnTransitionedToOrganizationSelectorView;
        ComponentViewModel.TransitionedToEnvironmentSelector -= OnTransitionedToEnvironmentSelector;
        
        if (_connectionId is not null)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }
    }
}
