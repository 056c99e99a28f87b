/*
 * Page at the organizations route under the home layout; it takes no parameters and its
 * constructor builds a light theme setting only primary and background colours.
 */
using Client.Web.Component.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Blazor.Pages;

[Route("/client/organizations")]
[Layout(typeof(HomeLayout))]
public partial class Organizations
{
    private readonly MudTheme _organizationTheme;

    public Organizations()
    {
        _organizationTheme = new MudTheme()
            {
                PaletteLight = new()
                {
                    Primary = "#0B64F4",
                    Background = "#f8f8f8"
                }
            };
    }
}
