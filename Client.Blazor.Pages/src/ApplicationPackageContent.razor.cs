/*
 * Routes a GUID URL segment to this page under the home layout, keeps it wrapped as an
 * ApplicationPackageId and builds a light theme with fixed drawer widths.
 */
using Client.Glossary;
using Client.Web.Component.Shared.Layouts;
using Client.Web.Component.Shared.Pages.Home;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Client.Blazor.Pages;

[Route("/client/applicationPackage/{apppackageId:guid}")]
[Layout(typeof(HomeLayout))]
public partial class ApplicationPackageContent
{
    private ApplicationPackageId _applicationPackageId;
    private readonly MudTheme _applicationPackageTheme;

    [Parameter]
    public Guid AppPackageId { get; set; }

    public ApplicationPackageContent()
    {
        _applicationPackageTheme = new MudTheme()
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

    /// <summary>
    /// Rewraps on every parameter set, so the id follows AppPackageId when the instance is reused
    /// for another URL; the constructor runs before parameters are assigned.
    /// </summary>
    protected override void OnParametersSet()
    {
        _applicationPackageId = new ApplicationPackageId(AppPackageId);
        base.OnParametersSet();
    }
}
