/*
 * Shows a MudBlazor dialog with two columns, built by hand in BuildRenderTree. The left column
 * holds the user's identity, the tab buttons, the environment, organization and logout actions,
 * and the version captions. The right column shows either the settings view or the keyboard
 * shortcuts view, depending on _activeTab. BeforeEnrolConfiguration hooks the view-model events
 * and OnInitializedAsync hides the page scrollbars and subscribes to resize and translation
 * changes. The first OnAfterRenderAsync connects the key listener and detects mobile devices, and
 * DisposeAsync undoes every subscription and shows the scrollbars again. View-model and
 * translation events re-render the dialog, transition events navigate away, Escape closes it, and
 * resizing adjusts the tab and full-screen mode.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Home;
using Client.Web.Component.Shared.Pages.Home.Components;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using MudBlazor.Interfaces;
using MudBlazor.Utilities;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Pages.Dialogs;

/// <summary>
/// Displays settings or keyboard shortcuts info in a popup window.
/// </summary>
public class SettingsDialog : PresenterViewComponentBase<ProfileViewModel, IProfileView, IProfileViewPresenter>, IKeyListener, IAsyncDisposable
{
    /// <summary>
    /// Inner state representation of the top links.
    /// </summary>
    internal enum SettingTab
    {
        /// <summary>
        /// Enum for displaying settings.
        /// </summary>
        Settings,
        
        /// <summary>
        /// Enum for displaying keyboard shortcuts.
        /// </summary>
        KeyboardShortcuts
    }

    /// <summary>
    /// Used to communicate with and control the <see cref="MudBlazor.MudDialog" />, which owns this component.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    /// <summary>
    /// Gets the device service from the dependency injection container.
    /// </summary>
    [Inject]
    private CheckDeviceService DeviceService { get; set; } = null!;

    /// <summary>
    /// Gets the scroll lock service from the dependency injection container.
    /// </summary>
    [Inject]
    private ScrollLockService ScrollLock { get; set; } = null!;

    /// <summary>
    /// Gets the theme script helper from the dependency injection container.
    /// </summary>
    [Inject]
    private ThemeScriptHelper ThemeScriptHelper { get; set; } = null!;

    /// <summary>
    /// Gets the navigation manager.
    /// </summary>
    [Inject]
    private INavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// Gets the home view card focus state.
    /// </summary>
    [Inject]
    private IHomeViewCardFocusState CardFocusState { get; set; } = null!;
    
    /// <summary>
    /// Gets the localized translations for profile view.
    /// </summary>
    [Inject]
    private SingleTranslationResolver<IProfileViewStrings> ProfileStrings { get; set; } = null!;
    
    /// <summary>
    /// Gets the localized translations for settings view.
    /// </summary>
    [Inject]
    private SingleTranslationResolver<ISettingsStrings> SettingsStrings { get; set; } = null!;
    
    /// <summary>
    /// Gets the key event service.
    /// </summary>
    [Inject]
    private KeyEventService KeyEventService { get; set; } = null!;

    /// <summary>
    /// Gets the size manager.
    /// </summary>
    [Inject]
    private WindowSizeManagerService SizeManager { get; set; } = null!;

    /// <summary>
    /// Chooses what BuildContentColumn renders. It starts on Settings, is changed only by
    /// SetTabToSettings and SetTabToShortcuts, and is forced back to Settings when the breakpoint
    /// drops to Xs or Sm.
    /// </summary>
    private SettingTab _activeTab = SettingTab.Settings;
    
    /// <summary>
    /// Holds the token returned by KeyEventService.Connect on first render. It stays null until
    /// then, so DisposeAsync disconnects only when a connection was made.
    /// </summary>
    private Guid?  _keyEventToken;

    /// <summary>
    /// Holds the token returned by SizeManager.Subscribe in OnInitializedAsync. DisposeAsync
    /// unsubscribes only when it is set.
    /// </summary>
    private Guid? _sizeManagerToken;

    /// <summary>
    /// Stays false until the first render has asked DeviceService. The very first render therefore
    /// always includes the tab buttons, which a mobile device then removes in the re-render
    /// triggered from OnAfterRenderAsync.
    /// </summary>
    private bool _isMobile;
    
    /// <summary>
    /// Read on every render to decide whether the switch-organization button appears, so a change
    /// in the view model shows up after the next re-render.
    /// </summary>
    private bool HasMultipleOrganisations => ComponentViewModel.HasSeveralOrganizations;

    private bool HasMultipleEnvironments => ComponentViewModel.HasSeveralEnvironments;

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each sequence number must stay fixed for its call site so Blazor's diff can match frames
        // between renders. Conditional blocks keep their numbers even when skipped, so any new
        // call needs a number not used elsewhere in the same builder.
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "settingsDialogContainer");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)(dialogContent =>
        {
            dialogContent.OpenComponent<MudGrid>(3);
            dialogContent.AddComponentParameter(4, "Class", "settingsViewContainer");
            dialogContent.AddAttribute(5, "ChildContent", (RenderFragment)(grid =>
            {
                // The profile column spans all 12 grid units at xs and 4 from sm upward, and the
                // content column spans 8, so on the narrowest screens the two columns stack.
                grid.OpenComponent<MudItem>(6);
                grid.AddComponentParameter(7, "xs", 12);
                grid.AddComponentParameter(8, "sm", 4);
                grid.AddAttribute(9, "ChildContent", (RenderFragment)BuildProfileColumn);
                grid.CloseComponent();
                grid.AddMarkupContent(126, "\r\n            ");
                grid.OpenComponent<MudItem>(127);
                grid.AddComponentParameter(128, "xs", 12);
                grid.AddComponentParameter(129, "sm", 8);
                grid.AddAttribute(130, "ChildContent", (RenderFragment)BuildContentColumn);
                grid.CloseComponent();
            }));
            dialogContent.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the left column from top to bottom: avatar with name and email, tab buttons, a spacer
    /// pushing the actions down, the action buttons, then the version captions. The getters it
    /// calls turn null view-model values into empty text.
    /// </summary>
    private void BuildProfileColumn(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "settingsViewInnerContainer");

        builder.OpenElement(12, "div");
        builder.OpenComponent<ProfileAvatar>(13);
        builder.AddComponentParameter(14, "UserInitials", GetUserInitials());
        builder.AddComponentParameter(15, "Size", 32);
        builder.CloseComponent();
        builder.AddMarkupContent(16, "\r\n                        ");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "pt-2");
        builder.OpenComponent<MudText>(19);
        builder.AddComponentParameter(20, "Class", "textOverflowStyleOneRow");
        builder.AddComponentParameter(21, "Typo", Typo.subtitle2);
        builder.AddAttribute(22, "ChildContent", TextContent(GetUserName()));
        builder.CloseComponent();
        builder.AddMarkupContent(24, "\r\n                            ");
        builder.OpenComponent<MudText>(25);
        builder.AddComponentParameter(26, "Class", "textOverflowStyleOneRow lightGrayTextColor");
        builder.AddComponentParameter(27, "Typo", Typo.caption);
        builder.AddAttribute(28, "ChildContent", TextContent(GetEmail()));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(30, "\r\n                    ");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "settingsSideButtonContainer");
        builder.OpenComponent<MudDivider>(33);
        builder.AddComponentParameter(34, "DividerType", DividerType.Middle);
        builder.AddComponentParameter(35, "Class", "my-4 noSideMargin");
        builder.CloseComponent();

        // Tab switching is offered only on non-mobile devices. On mobile the content column stays
        // on whatever _activeTab holds, which is Settings unless it was changed before detection
        // finished.
        if (!_isMobile)
        {
            builder.OpenElement(36, "div");
            builder.OpenComponent<MudButton>(37);
            builder.AddComponentParameter(38, "FullWidth", true);
            builder.AddComponentParameter(39, "Class", GetClassForTab(SettingTab.Settings));
            builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetTabToSettings));
            builder.AddAttribute(41, "ChildContent", ButtonTextContent(SettingsStrings.Strings.Settings));
            builder.CloseComponent();
            builder.AddMarkupContent(46, "\r\n                                ");
            builder.OpenComponent<MudButton>(47);
            builder.AddComponentParameter(48, "FullWidth", true);
            builder.AddComponentParameter(49, "Class", GetClassForTab(SettingTab.KeyboardShortcuts));
            builder.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetTabToShortcuts));
            builder.AddAttribute(51, "ChildContent", ButtonTextContent(SettingsStrings.Strings.KeyboardShortcuts));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenComponent<MudSpacer>(56);
        builder.CloseComponent();
        builder.AddMarkupContent(57, "\r\n                        ");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "settingsActionContainer");

        // Rendered only when the view model reports more than one environment. Clicking it just
        // asks the view model to change environment.
        if (HasMultipleEnvironments)
        {
            builder.OpenComponent<MudButton>(60);
            builder.AddComponentParameter(61, "Class", "settingsButton");
            builder.AddComponentParameter(62, "FullWidth", true);
            builder.AddComponentParameter(63, "Variant", Variant.Text);
            builder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchEnvironment));
            builder.AddAttribute(65, "ChildContent", SwitchButtonContent(ProfileStrings.Strings.SwitchEnvironmentText));
            builder.CloseComponent();
        }

        // Rendered only when the view model reports more than one organization. Like the
        // environment button, its label content shows a spinner based on LoadingEnvironments.
        if (HasMultipleOrganisations)
        {
            builder.OpenComponent<MudButton>(79);
            builder.AddComponentParameter(80, "Class", "settingsButton");
            builder.AddComponentParameter(81, "FullWidth", true);
            builder.AddComponentParameter(82, "Variant", Variant.Text);
            builder.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchOrganization));
            builder.AddAttribute(84, "ChildContent", SwitchButtonContent(ProfileStrings.Strings.SwitchOrganizationText));
            builder.CloseComponent();
        }

        // The logout button is always present, with its label drawn in the error colour.
        builder.OpenComponent<MudButton>(98);
        builder.AddComponentParameter(99, "Class", "settingsButton");
        builder.AddComponentParameter(100, "FullWidth", true);
        builder.AddComponentParameter(101, "Variant", Variant.Text);
        builder.AddComponentParameter(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
        builder.AddAttribute(103, "ChildContent", (RenderFragment)(buttonContent =>
        {
            buttonContent.OpenComponent<MudText>(0);
            buttonContent.AddComponentParameter(1, "Color", Color.Error);
            buttonContent.AddAttribute(2, "ChildContent", TextContent(ProfileStrings.Strings.LogOutText));
            buttonContent.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(108, "\r\n                            ");
        builder.OpenComponent<MudDivider>(109);
        builder.AddComponentParameter(110, "DividerType", DividerType.Middle);
        builder.AddComponentParameter(111, "Class", "mt-4 mb-2 noSideMargin");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(112, "\r\n                    ");

        // Both captions use the "label: value" strings built by GetClientVersion and
        // GetFlowScriptVersion.
        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "settingsVersionInfoContainer");
        builder.OpenComponent<MudText>(115);
        builder.AddComponentParameter(116, "Class", "textOverflowStyleOneRow lightGrayTextColor");
        builder.AddComponentParameter(117, "Typo", Typo.caption);
        builder.AddAttribute(118, "ChildContent", TextContent(GetClientVersion()));
        builder.CloseComponent();
        builder.AddMarkupContent(120, "\r\n                        ");
        builder.OpenComponent<MudText>(121);
        builder.AddComponentParameter(122, "Class", "textOverflowStyleOneRow lightGrayTextColor");
        builder.AddComponentParameter(123, "Typo", Typo.caption);
        builder.AddAttribute(124, "ChildContent", TextContent(GetFlowScriptVersion()));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Renders SettingsView with SetTheme as its theme callback, or KeyboardShortcutsView. The two
    /// branches use different sequence numbers, so switching tabs replaces one component instance
    /// with the other instead of reusing it.
    /// </summary>
    private void BuildContentColumn(RenderTreeBuilder builder)
    {
        builder.OpenElement(131, "div");
        builder.AddAttribute(132, "class", "settingsContentContainer");

        if (_activeTab == SettingTab.Settings)
        {
            builder.OpenComponent<SettingsView>(133);
            builder.AddComponentParameter(134, "SetTheme", (Action<Theme>)SetTheme);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<KeyboardShortcutsView>(135);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Wraps plain text as a fragment so it can be passed as ChildContent to MudText and other
    /// components.
    /// </summary>
    private static RenderFragment TextContent(string text) => builder => builder.AddContent(0, text);

    /// <summary>
    /// Label used by the two tab buttons. It applies the no-ellipsis class so long translations
    /// wrap instead of being cut.
    /// </summary>
    private static RenderFragment ButtonTextContent(string text) => builder =>
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Class", "textOverflowStylingNoEllipsis");
        builder.AddAttribute(2, "ChildContent", TextContent(text));
        builder.CloseComponent();
    };

    /// <summary>
    /// Is an instance method because it reads ComponentViewModel.LoadingEnvironments each time the
    /// fragment renders. While that flag is true, a small indeterminate spinner precedes the label
    /// and the label gains a start margin; otherwise only the label is drawn. The environment and
    /// organization buttons both depend on this one flag.
    /// </summary>
    private RenderFragment SwitchButtonContent(string text) => builder =>
    {
        if (ComponentViewModel.LoadingEnvironments)
        {
            builder.OpenComponent<MudProgressCircular>(0);
            builder.AddComponentParameter(1, "Class", "ms-n1");
            builder.AddComponentParameter(2, "Size", Size.Small);
            builder.AddComponentParameter(3, "Indeterminate", true);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n                                        ");
            builder.OpenComponent<MudText>(5);
            builder.AddComponentParameter(6, "Class", "ms-2 textOverflowStylingNoEllipsis");
            builder.AddAttribute(7, "ChildContent", TextContent(text));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudText>(8);
        builder.AddComponentParameter(9, "Class", "textOverflowStylingNoEllipsis");
        builder.AddAttribute(10, "ChildContent", TextContent(text));
        builder.CloseComponent();
    };

    /// <inheritdoc />
    protected override void BeforeEnrolConfiguration()
    {
        // All three handlers are removed again in DisposeAsync. Without that, the view model would
        // keep this dialog alive and keep calling into it.
        ComponentViewModel.TransitionedToOrganizationSelectorView += OnTransitionToOrganizationSelector;
        ComponentViewModel.TransitionedToEnvironmentSelectorView += OnTransitionToEnvironmentSelector;
        ComponentViewModel.PropertyChanged += OnStateChanged;
    }

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        // After the base initialization, the html and body scrollbars are hidden so the page
        // behind the dialog does not scroll. DisposeAsync shows them again.
        await base.OnInitializedAsync();

        await ScrollLock.SetScrollbarVisibility(false, ScrollLockElement.Html);
        await ScrollLock.SetScrollbarVisibility(false, ScrollLockElement.Body);
        // From here on, every breakpoint change calls ResizeListenerOnResized.
        _sizeManagerToken = SizeManager.Subscribe(ResizeListenerOnResized);
        
        // A language change re-renders the dialog so every label resolved from ProfileStrings and
        // SettingsStrings is read again.
        ProfileStrings.OnTranslationChange += OnStateChanged;
        SettingsStrings.OnTranslationChange += OnStateChanged;
    }

    /// <summary>
    /// The event may be raised outside the renderer's context, so InvokeAsync moves the navigation
    /// onto it. The handler is async void to match the event signature.
    /// </summary>
    private async void OnTransitionToOrganizationSelector(object? _, EventArgs __)
    {
        await InvokeAsync(() => NavigationManager.NavigateToOrganizations());
    }

    /// <summary>
    /// Navigates to the environment list of the organization carried by the event.
    /// </summary>
    private async void OnTransitionToEnvironmentSelector(object? _, OrganizationId organizationId)
    {
        await InvokeAsync(() => NavigationManager.NavigateToEnvironments(organizationId));
    }
    
    /// <summary>
    /// Shared by PropertyChanged and both translation events. Any change re-renders the whole
    /// dialog through InvokeAsync, which is safe to call from other threads.
    /// </summary>
    private async void OnStateChanged(object? _, EventArgs __)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Only asks the view model to change. Any navigation that follows comes through the
    /// TransitionedTo handlers, not from this method.
    /// </summary>
    private void SwitchEnvironment()
    {
        ComponentViewModel.ChangeEnvironment();
    }

    private void SwitchOrganization()
    {
        ComponentViewModel.ChangeOrganization();
    }

    /// <summary>
    /// Is async void so it fits the Action&lt;Theme&gt; parameter given to SettingsView. It saves
    /// the chosen theme through ThemeScriptHelper.
    /// </summary>
    private async void SetTheme(Theme theme)
    {
        await ThemeScriptHelper.SaveTheme(theme);
    }

    /// <summary>
    /// Resets the home page card focus to Cards before logging out through the view model.
    /// </summary>
    private void Logout()
    {
        CardFocusState.ChangeCardFocus(HomeCardFocus.Cards);
        ComponentViewModel.Logout();
    }

    /// <summary>
    /// On Xs or Sm the Settings tab is selected. Full-screen mode is then set from
    /// SizeManager.CurrentBreakpoint, not from the argument. For example, Sm selects Settings with
    /// FullScreen false, while Xs selects Settings with FullScreen true. The `with` expression
    /// copies the dialog's current options and changes only FullScreen.
    /// </summary>
    private void ResizeListenerOnResized(Breakpoint breakpoint)
    {
        if (breakpoint is Breakpoint.Xs or Breakpoint.Sm)
        {
            SetTabToSettings();
        }
       
        DialogOptions newSizeOptions = MudDialog.Options with
        {
            FullScreen = SizeManager.CurrentBreakpoint is Breakpoint.Xs
        };

        MudDialog.SetOptionsAsync(newSizeOptions);
        (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        StateHasChanged();
    }

    /// <inheritdoc />
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // On the first render the key listener is registered under the SettingsDialogComponent id
        // and the device type is detected. The dialog then re-renders so a mobile device loses its
        // tab buttons. Finally the full-screen option is applied for the current breakpoint, so
        // the starting size is right before any resize event arrives.
        if (firstRender)
        {
            _keyEventToken = KeyEventService.Connect(this, (int)ListenerType.SettingsDialogComponent);
            await DeviceService.Initialize();
            _isMobile = await DeviceService.IsMobile();

            await InvokeAsync(StateHasChanged);
            
            DialogOptions newSizeOptions = MudDialog.Options with
            {
                FullScreen = SizeManager.CurrentBreakpoint is Breakpoint.Xs
            };
            
            await MudDialog.SetOptionsAsync(newSizeOptions);
            (MudDialog as IMudStateHasChanged)?.StateHasChanged();
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <inheritdoc />
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Auto-repeated key presses are ignored, and the result is true on every path.
        if (args.Repeat)
        {
            return new ValueTask<bool>(true);
        }
        
        // Single-character keys are lowercased and named keys are kept as they are, for example
        // "A" becomes "a" while "Escape" stays "Escape".
        string key = args.Key.Length == 1 ? args.Key.ToLower() : args.Key;
        
        if (key.Equals("Escape"))
        {
            MudDialog.Close();
        }
        
        return new ValueTask<bool>(true);
    }

    /// <summary>
    /// Builds the tab button class string. For example, with Settings active and tab
    /// KeyboardShortcuts, the result is "primaryTextColor settingsButtonTab mt-1". For tab Settings
    /// it is "primaryTextColor settingsButtonActive", with no top margin.
    /// </summary>
    private string GetClassForTab(SettingTab tab)
    {
        return new CssBuilder()
            .AddClass("primaryTextColor")
            .AddClass(_activeTab == tab ? "settingsButtonActive" : "settingsButtonTab")
            .AddClass("mt-1", tab == SettingTab.KeyboardShortcuts) 
            .Build();
    }

    /// <summary>
    /// Called by the Settings tab button and by ResizeListenerOnResized. It re-renders at once so
    /// the content column switches.
    /// </summary>
    private void SetTabToSettings()
    {
        _activeTab = SettingTab.Settings;
        StateHasChanged();
    }
    
    /// <summary>
    /// Called only by the keyboard shortcuts tab button.
    /// </summary>
    private void SetTabToShortcuts()
    {
        _activeTab = SettingTab.KeyboardShortcuts;
        StateHasChanged();
    }

    /// <summary>
    /// Returns an empty string when the view model has no user name, so the caption renders blank.
    /// </summary>
    private string GetUserName()
    {
        return ComponentViewModel.UserName ?? string.Empty;
    }
    
    private string GetEmail()
    {
        return ComponentViewModel.Email ?? string.Empty;
    }
    
    private string GetUserInitials()
    {
        return ComponentViewModel.UserInitials ?? string.Empty;
    }

    /// <summary>
    /// Produces the localized version label followed by a colon and the client version, for example
    /// "Version: " followed by ComponentViewModel.ClientVersion.
    /// </summary>
    private string GetClientVersion()
    {
        return $"{SettingsStrings.Strings.Version}: {ComponentViewModel.ClientVersion}";
    }
    
    /// <summary>
    /// Same format as GetClientVersion, using the flow script version label and value.
    /// </summary>
    private string GetFlowScriptVersion()
    {
        return $"{SettingsStrings.Strings.FlowScriptVersion}: {ComponentViewModel.FlowScriptVersion}";
    }

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        // Both tokens are checked because disposal can happen before initialization or the first
        // render has stored them. After unsubscribing the services and removing all event
        // handlers, the scrollbars hidden in OnInitializedAsync are shown again.
        if (_sizeManagerToken is not null)
        {
            SizeManager.Unsubscribe(_sizeManagerToken.Value);
        }
        
        if (_keyEventToken is not null)
        {
            KeyEventService.Disconnect(_keyEventToken.Value);
        }
        
        ProfileStrings.OnTranslationChange -= OnStateChanged;
        SettingsStrings.OnTranslationChange -= OnStateChanged;
        ComponentViewModel.PropertyChanged -= OnStateChanged;
        ComponentViewModel.TransitionedToOrganizationSelectorView -= OnTransitionToOrganizationSelector;
        ComponentViewModel.TransitionedToEnvironmentSelectorView -= OnTransitionToEnvironmentSelector;
        await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Html);
        await ScrollLock.SetScrollbarVisibility(true, ScrollLockElement.Body);
    }
}
