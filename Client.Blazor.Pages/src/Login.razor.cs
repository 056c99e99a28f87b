/*
 * Login route page under the sign-in layout, holding a light theme that sets primary and
 * background colours and leaves layout properties at defaults.
 */
using Client.Web.Component.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Blazor.Pages;

[Route("/client/login")]
[Layout(typeof(SignInLayout))]
public partial class Login
{
    private readonly MudTheme _loginTheme;

    public Login()
    {
        _loginTheme = new MudTheme()
            {
                PaletteLight = new()
                {
                    Primary = "#0B64F4",
                    Background = "#f8f8f8"
                }
            };
    }
}
