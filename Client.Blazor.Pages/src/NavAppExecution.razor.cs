/*
 * Page for a routed GUID under the nav-app execution view layout, with a light theme fixing both
 * drawer widths.
 */
using Client.Web.Component.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Blazor.Pages;

[Route("/client/navAppExecution/{id:guid}")]
[Layout(typeof(NavAppExecutionViewLayout))]
public partial class NavAppExecution
{
    private readonly MudTheme _executionTheme;

    /// <summary>
    /// Filled from the {id} route segment; URLs whose segment isn't a GUID don't match this page.
    /// </summary>
    [Parameter]
    public Guid Id { get; set; }

    public NavAppExecution()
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
