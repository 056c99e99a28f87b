/*
 * Renders the "logo" entry of the injected SVG library as a MudIcon, using its view box and paths,
 * in a square Size pixels wide.
 */
using Client.Web.Component.Svgs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Components;

public class LogoComponent : ComponentBase
{
    [Inject]
    private Client.Web.Component.Svgs.Svgs SvgLibrary { get; set; } = null!;
    
    [Parameter]
    public int Size { get; set; } = 64;

    private SvgIconData Icon => SvgLibrary.Icons["logo"];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "ViewBox", Icon.ViewBox);
        builder.AddComponentParameter(2, "Icon", Icon.Paths);
        // Sets both sides from Size, e.g. Size 32 gives "height: 32px; width: 32px;".
        builder.AddComponentParameter(3, "Style", $"height: {Size}px; width: {Size}px;");
        builder.CloseComponent();
    }
}
