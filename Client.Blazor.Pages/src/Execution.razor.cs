/*
 * Page for a routed execution GUID under the execution view layout, with a light theme that fixes
 * both drawer widths.
 */
using Client.Web.Component.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Blazor.Pages;

[Route("/client/execution/{executionid:guid}")]
[Layout(typeof(ExecutionViewLayout))]
public partial class Execution
{
    private readonly MudTheme _executionTheme;

    /// <summary>
    /// Filled from {executionid}, as route parameter names match case-insensitively; non-GUID
    /// segments don't reach this page.
    /// </summary>
    [Parameter]
    public Guid ExecutionId { get; set; }

    public Execution()
    {
        _executionTheme = new MudTheme()
            {
                PaletteLight = new()
                {
                    Primary = "#0B64F4",
                    Background = "#f8f8f8"
                },
                LayoutProperties = new()
                {
                    DrawerWidthLeft = "260px",
                    DrawerWidthRight = "300px",
                },
            };
    }
}
