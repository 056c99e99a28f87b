/*
 * Root page under the home layout; the constructor builds a light theme with fixed primary and
 * background colours and drawer widths of 260px left and 300px right.
 */
using Client.Web.Component.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Blazor.Pages;

[Route("/")]
[Layout(typeof(HomeLayout))]
public partial class Home
{
    private readonly MudTheme _homeTheme;
    public Home()
    {
        _homeTheme = new MudTheme()
            {
                PaletteLight = new()
                {
                    Primary = "#0B64F4",
                    Background = "#F8F8F8"
                },
                LayoutProperties = new()
                {
                    DrawerWidthLeft = "260px",
                    DrawerWidthRight = "300px",
                },
            };
    }
}
