using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Home.Components;

/// <summary>
/// An app's card in an application package: icon, title, description, version, favourite toggle,
/// contextual menu, and the paused and error marks.
/// </summary>
public partial class ApplicationItemCard
{
    [Parameter] public bool HasContextualClick { get; set; }
    [Parameter] public bool IsPaused { get; set; }

    private string FavoriteIcon => IsFavorite ? Icons.Material.Filled.Star : Icons.Material.Outlined.StarBorder;

    /// <summary>
    /// What a kind of card shows below the version; an app card shows nothing more.
    /// </summary>
    protected virtual RenderFragment? Details => null;
}
