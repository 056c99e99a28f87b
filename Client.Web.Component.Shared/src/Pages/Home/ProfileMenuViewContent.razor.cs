/*
 * Builds the body of the profile menu: the signed-in user's name and email, a settings entry,
 * optional entries for switching environment or organization, and a log-out entry. Labels come
 * from the injected translation resolver, and user data and flags come from the profile view model
 * supplied by the presenter base class. The component attaches handlers to the view model's change
 * and transition events before the configuration is enrolled, then re-renders or navigates when
 * those events fire, and detaches the handlers in Dispose. Releasing Escape inside the container
 * raises CloseRequested so a host can close the menu.
 */
using Client.Glossary;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Profile;
using ElbeRix.Framework;

namespace Client.Web.Component.Shared.Pages.Home;

public class ProfileMenuViewContent : PresenterViewComponentBase<ProfileViewModel, IProfileView, IProfileViewPresenter>
{
    /// <summary>
    /// Raised when Escape is released inside the menu; if a host leaves it unset, invoking it is an
    /// empty callback and nothing happens.
    /// </summary>
    [Parameter]
    public EventCallback CloseRequested { get; set; }

    /// <summary>
    /// Invoked as-is when the settings entry is clicked; this component adds no behaviour around
    /// it.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public Action OpenSettings { get; set; } = null!;

    /// <summary>
    /// Sequence numbers are fixed literals that rise in source order, as Blazor's diffing relies
    /// on; keep them unique when adding frames, including inside the conditional blocks and nested
    /// fragments.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "profileViewMenuContainer");
        // The key handler sits on the outer container, so key-up events bubbling from any button
        // inside reach HandleKeyUp.
        builder.AddAttribute(2, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUp));

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "profileViewMenu");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "style", "margin: 8px 16px");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "style", "display: flex; flex-direction: column;");

        builder.OpenComponent<MudText>(9);
        builder.AddComponentParameter(10, "Typo", Typo.subtitle2);
        builder.AddComponentParameter(11, "Class", "textOverflowStyling");
        // Name and email are read from the view model on each render; OnStateChanged triggers that
        // re-render when the view model reports a property change.
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(13, ComponentViewModel.UserName)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(15);
        builder.AddComponentParameter(16, "Typo", Typo.caption);
        builder.AddComponentParameter(17, "Class", "textOverflowStyling lightGrayTextColor");
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(19, ComponentViewModel.Email)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "profileOptionContainer");

        builder.OpenComponent<MudDivider>(23);
        builder.AddComponentParameter(24, "DividerType", DividerType.Middle);
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(26);
        builder.AddComponentParameter(27, "Class", "profileOptionButton");
        builder.AddComponentParameter(28, "FullWidth", true);
        builder.AddComponentParameter(29, "Variant", Variant.Text);
        builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSettingsDialog));
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.OpenElement(32, "div");
            buttonBuilder.AddAttribute(33, "style", "display: flex; gap: 8px;");
            buttonBuilder.OpenComponent<IconComponent>(34);
            buttonBuilder.AddComponentParameter(35, "Icon", "phosphor_gear");
            buttonBuilder.AddComponentParameter(36, "Size", 20);
            buttonBuilder.AddComponentParameter(37, "Class", "profileOptionIcon");
            buttonBuilder.CloseComponent();
            buttonBuilder.OpenComponent<MudText>(39);
            buttonBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(41, ProfileStrings.Strings.SettingsText)));
            buttonBuilder.CloseComponent();
            buttonBuilder.CloseElement();
        }));
        builder.CloseComponent();

        // One divider separates settings from whichever switch entries follow. For example, with
        // one environment and several organizations, only the divider and the organization entry
        // render.
        if (HasMultipleEnvironments || HasMultipleOrganisations)
        {
            builder.OpenComponent<MudDivider>(42);
            builder.AddComponentParameter(43, "DividerType", DividerType.Middle);
            builder.CloseComponent();
        }

        if (HasMultipleEnvironments)
        {
            builder.OpenComponent<MudButton>(44);
            builder.AddComponentParameter(45, "Class", "profileOptionButton");
            builder.AddComponentParameter(46, "FullWidth", true);
            builder.AddComponentParameter(47, "Variant", Variant.Text);
            builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchEnvironment));
            builder.AddAttribute(49, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                // While loading, a small spinner replaces the leaf icon next to the label, and the
                // early return skips the normal icon row.
                if (ComponentViewModel.LoadingEnvironments)
                {
                    buttonBuilder.OpenComponent<MudProgressCircular>(50);
                    buttonBuilder.AddComponentParameter(51, "Class", "ms-n1");
                    buttonBuilder.AddComponentParameter(52, "Size", Size.Small);
                    buttonBuilder.AddComponentParameter(53, "Indeterminate", true);
                    buttonBuilder.CloseComponent();
                    buttonBuilder.OpenComponent<MudText>(55);
                    buttonBuilder.AddComponentParameter(56, "Class", "ms-2");
                    buttonBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(58, ProfileStrings.Strings.SwitchEnvironmentText)));
                    buttonBuilder.CloseComponent();
                    return;
                }

                buttonBuilder.OpenElement(59, "div");
                buttonBuilder.AddAttribute(60, "style", "display: flex; gap: 8px;");
                buttonBuilder.OpenComponent<IconComponent>(61);
                buttonBuilder.AddComponentParameter(62, "Icon", "phosphor_leaf");
                buttonBuilder.AddComponentParameter(63, "Size", 20);
                buttonBuilder.AddComponentParameter(64, "Class", "profileOptionIcon");
                buttonBuilder.CloseComponent();
                buttonBuilder.OpenComponent<MudText>(66);
                buttonBuilder.AddAttribute(67, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(68, ProfileStrings.Strings.SwitchEnvironmentText)));
                buttonBuilder.CloseComponent();
                buttonBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        if (HasMultipleOrganisations)
        {
            builder.OpenComponent<MudButton>(69);
            builder.AddComponentParameter(70, "Class", "profileOptionButton");
            builder.AddComponentParameter(71, "FullWidth", true);
            builder.AddComponentParameter(72, "Variant", Variant.Text);
            builder.AddComponentParameter(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchOrganization));
            builder.AddAttribute(74, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                // Same loading layout as the environment entry, with the organization label and
                // without the icon row.
                if (ComponentViewModel.LoadingEnvironments)
                {
                    buttonBuilder.OpenComponent<MudProgressCircular>(75);
                    buttonBuilder.AddComponentParameter(76, "Class", "ms-n1");
                    buttonBuilder.AddComponentParameter(77, "Size", Size.Small);
                    buttonBuilder.AddComponentParameter(78, "Indeterminate", true);
                    buttonBuilder.CloseComponent();
                    buttonBuilder.OpenComponent<MudText>(80);
                    buttonBuilder.AddComponentParameter(81, "Class", "ms-2");
                    buttonBuilder.AddAttribute(82, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(83, ProfileStrings.Strings.SwitchOrganizationText)));
                    buttonBuilder.CloseComponent();
                    return;
                }

                buttonBuilder.OpenElement(84, "div");
                buttonBuilder.AddAttribute(85, "style", "display: flex; gap: 8px;");
                buttonBuilder.OpenComponent<IconComponent>(86);
                buttonBuilder.AddComponentParameter(87, "Icon", "phosphor_user_four");
                buttonBuilder.AddComponentParameter(88, "Size", 20);
                buttonBuilder.AddComponentParameter(89, "Class", "profileOptionIcon");
                buttonBuilder.CloseComponent();
                buttonBuilder.OpenComponent<MudText>(91);
                buttonBuilder.AddAttribute(92, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(93, ProfileStrings.Strings.SwitchOrganizationText)));
                buttonBuilder.CloseComponent();
                buttonBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        // The log-out entry always renders last, after its own divider, with both icon and label
        // in the error color.
        builder.OpenComponent<MudDivider>(94);
        builder.AddComponentParameter(95, "DividerType", DividerType.Middle);
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(97);
        builder.AddComponentParameter(98, "Class", "profileOptionButton");
        builder.AddComponentParameter(99, "FullWidth", true);
        builder.AddComponentParameter(100, "Variant", Variant.Text);
        builder.AddComponentParameter(101, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
        builder.AddAttribute(102, "ChildContent", (RenderFragment)(buttonBuilder =>
        {
            buttonBuilder.OpenElement(103, "div");
            buttonBuilder.AddAttribute(104, "style", "display: flex; gap: 8px;");
            buttonBuilder.OpenComponent<IconComponent>(105);
            buttonBuilder.AddComponentParameter(106, "Icon", "phosphor_sign_out");
            buttonBuilder.AddComponentParameter(107, "Size", 20);
            buttonBuilder.AddComponentParameter(108, "Class", "profileOptionIcon");
            buttonBuilder.AddComponentParameter(109, "Color", Color.Error);
            buttonBuilder.CloseComponent();
            buttonBuilder.OpenComponent<MudText>(111);
            buttonBuilder.AddComponentParameter(112, "Color", Color.Error);
            buttonBuilder.AddAttribute(113, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(114, ProfileStrings.Strings.LogOutText)));
            buttonBuilder.CloseComponent();
            buttonBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Attaches the view model handlers; each one has a matching removal in Dispose, and any
    /// handler added here needs one there too, so the view model stops calling into a disposed
    /// component.
    /// </summary>
    protected override void BeforeEnrolConfiguration()
    {
        ComponentViewModel.TransitionedToOrganizationSelectorView += OnTransitionToOrganizationSelector;
        ComponentViewModel.TransitionedToEnvironmentSelectorView += OnTransitionToEnvironmentSelector;
        ComponentViewModel.PropertyChanged += OnStateChanged;
    }

    /// <summary>
    /// False when the view model is null as well as when the flag is false, because the property
    /// pattern fails on null.
    /// </summary>
    private bool HasMultipleOrganisations => ComponentViewModel is { HasSeveralOrganizations: true };

    private bool HasMultipleEnvironments => ComponentViewModel is { HasSeveralEnvironments: true };

    private void SwitchEnvironment()
    {
        // Only asks the view model to change environment; navigation happens separately, in the
        // transition handlers below, if the view model raises those events.
        ComponentViewModel?.ChangeEnvironment();
    }


    private void SwitchOrganization()
    {
        // Same pattern as SwitchEnvironment, for organizations.
        ComponentViewModel?.ChangeOrganization();
    }

    private void OpenSettingsDialog()
    {
            OpenSettings?.Invoke();
    }

    /// <summary>
    /// View model events may arrive outside the renderer's synchronization context, so navigation
    /// is marshalled through InvokeAsync. The handler is async void because it has to match the
    /// event delegate.
    /// </summary>
    private async void OnTransitionToOrganizationSelector(object? _, EventArgs __)
    {
        await InvokeAsync(NavigationManager.NavigateToOrganizations);
    }

    /// <summary>
    /// Passes the organization carried by the event on to the environment selector navigation.
    /// </summary>
    private async void OnTransitionToEnvironmentSelector(object? _, OrganizationId organizationId)
    {
        await InvokeAsync(() => NavigationManager.NavigateToEnvironments(organizationId));
    }

    /// <summary>
    /// Requests a re-render through InvokeAsync, so StateHasChanged runs on the renderer's context
    /// whichever thread raised the change.
    /// </summary>
    private async void OnStateChanged(object? _, EventArgs __)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Provides the localized menu labels read during rendering.
    /// </summary>
    [Inject]
    private SingleTranslationResolver<IProfileViewStrings> ProfileStrings { get; set; } = null!;

    /// <summary>
    /// Used only by Logout, to set the home card focus to Cards.
    /// </summary>
    [Inject]
    private IHomeViewCardFocusState CardFocusState { get; set; } = null!;

    [Inject]
    private INavigationManager NavigationManager { get; set; } = null!;

    private void HandleKeyUp(KeyboardEventArgs obj)
    {
        // Key-up events flagged as auto-repeat are skipped, so only a real release counts.
        if (obj.Repeat)
        {
            return;
        }

        if (obj.Key == "Escape")
        {
            // Compared against the DOM key name, so only the Escape key asks for the menu to
            // close; other keys are ignored.
            CloseRequested.InvokeAsync();
        }
    }

    private void Logout()
    {
        // Focus is changed before the view model is asked to log out, so the focus state is
        // already Cards when logout proceeds.
        CardFocusState.ChangeCardFocus(HomeCardFocus.Cards);
        ComponentViewModel.Logout();
    }

    public override void Dispose()
    {
        // Removes exactly the handlers attached in BeforeEnrolConfiguration, so these view model
        // events no longer reach the disposed component.
        ComponentViewModel.PropertyChanged -= OnStateChanged;
        ComponentViewModel.TransitionedToOrganizationSelectorView -= OnTransitionToOrganizationSelector;
        ComponentViewModel.TransitionedToEnvironmentSelectorView -= OnTransitionToEnvironmentSelector;

        // Also detaches OnStateChanged from translation changes before the base class disposes.
        ProfileStrings.OnTranslationChange -= OnStateChanged;
        base.Dispose();
    }
}
