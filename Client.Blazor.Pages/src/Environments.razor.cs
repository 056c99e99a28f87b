/*
 * Page for a routed GUID under the home layout; it exposes the GUID as an OrganizationId and holds
 * a light theme setting only two colours.
 */
using Client.Glossary;
using Client.Web.Component.Shared.Layouts;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Blazor.Pages;

[Route("/client/environments/{id:guid}")]
[Layout(typeof(HomeLayout))]
public partial class Environments
{
    private readonly MudTheme _environmentTheme;

    [Parameter]
    public Guid Id { get; set; }

    /// <summary>
    /// Converted on each read, so it tracks Id.
    /// </summary>
    public OrganizationId OrganizationId => (OrganizationId)Id;

    public Environments()
    {
        _environmentTheme = new MudTheme()
            {
                PaletteLight = new()
                {
                    Primary = "#0B64F4",
                    Background = "#f8f8f8"
                }
            };
    }
}
