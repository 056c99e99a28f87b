/*
 * Renders the home app bar's profile control: a round avatar button showing the user's initials,
 * next to a MudBlazor menu whose built-in activator is replaced by empty content. Clicking the
 * avatar opens that menu in code, through a reference captured during rendering. The menu body is
 * the profile menu content, which receives the same OpenSettings action this component is given.
 */
using Client.Web.Component.Shared.Pages.Home.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Profile;

namespace Client.Web.Component.Shared.Pages.Home;

public class ProfileMenuView : ComponentBase
{
    private const int AvatarSize = 40;

    /// <summary>
    /// Set by the reference capture when the menu renders, so it is null before the first render
    /// and OpenMenu has to tolerate that.
    /// </summary>
    private MudMenu? _appBarMenu;

    [Parameter, EditorRequired]
    public string UserInitials { get; set; } = string.Empty;

    [Parameter, EditorRequired]
    public Action OpenSettings { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "iconColor profileIconButton");

        builder.OpenComponent<MudIconButton>(2);
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMenu));
        builder.AddComponentParameter(4, "Style", "padding: 4px;");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(avatarBuilder =>
        {
            avatarBuilder.OpenComponent<ProfileAvatar>(6);
            avatarBuilder.AddComponentParameter(7, "UserInitials", UserInitials);
            avatarBuilder.AddComponentParameter(8, "Size", AvatarSize);
            avatarBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudMenu>(10);
        builder.AddComponentParameter(11, "id", "nc-home-app-bar-menu");
        builder.AddComponentParameter(12, "Icon", Icons.Material.Filled.MoreVert);
        builder.AddComponentParameter(13, "Color", Color.Inherit);
        builder.AddComponentParameter(14, "Style", "margin-right: -12px;");
        builder.AddComponentParameter(15, "ListClass", "appBarMenuList");
        // An empty activator removes the menu's own trigger, so the menu is opened from the avatar
        // button through OpenMenu instead.
        builder.AddAttribute(16, "ActivatorContent", (RenderFragment)(_ => { }));
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(menuBuilder =>
        {
            menuBuilder.OpenComponent<ProfileMenuViewContent>(18);
            menuBuilder.AddComponentParameter(19, "OpenSettings", OpenSettings);
            menuBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(20, menu => _appBarMenu = (MudMenu)menu);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void OpenMenu()
    {
        // Does nothing while the menu reference is still unset.
        _appBarMenu?.OpenMenuAsync(EventArgs.Empty);
    }
}
