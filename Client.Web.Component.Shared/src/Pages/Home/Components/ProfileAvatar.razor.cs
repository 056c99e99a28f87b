/*
 * Draws a MudAvatar showing the user's initials, with every dimension scaled from the single Size
 * parameter in pixels.
 */
namespace Client.Web.Component.Shared.Pages.Home.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

public class ProfileAvatar : ComponentBase
{
    [Parameter]
    public string UserInitials { get; set; } = string.Empty;

    [Parameter]
    public int Size { get; set; } = 40;
    
    /// <summary>
    /// The font size is half of Size with integer division: Size 40 gives a 40px by 40px avatar
    /// with 20px text, and Size 25 gives 12px text.
    /// </summary>
    private string ProfileAvatarStyle => $"height: {Size}px; width: {Size}px; font-size: {Size / 2}px; margin-right: 4px;";
    /// <summary>
    /// The outer div is exactly Size wide; the avatar's 4px right margin falls outside that width.
    /// </summary>
    private string ProfileAvatarContainerStyle => $"width: {Size}px;";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", ProfileAvatarContainerStyle);
        builder.AddAttribute(2, "class", "profileAvatar");
        builder.OpenComponent<MudAvatar>(3);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Style", ProfileAvatarStyle);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => content.AddContent(7, UserInitials)));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
