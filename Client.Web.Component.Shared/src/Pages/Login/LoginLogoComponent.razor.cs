/*
 * Renders the login logo as a MudIcon using the SVG view box and paths from the injected helper,
 * styled with the helper's style string; when the helper reports no logo, the component renders
 * nothing.
 */
using Microsoft.AspNetCore.Components;
using Client.Web.Component.Shared.Services;

namespace Client.Web.Component.Shared.Pages.Login;

public class LoginLogoComponent : ComponentBase
{
    [Inject]
    private ILoginLogoHelper _loginLogoHelper { get; set; } = null!;
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        // HasLogo is checked first, so GetStyle and GetLogo are only called when a logo exists.
        if (_loginLogoHelper.HasLogo())
        {
            var logoStyle = _loginLogoHelper.GetStyle();
            var logo = _loginLogoHelper.GetLogo();
            
            builder.OpenComponent<MudBlazor.MudIcon>(0);
            builder.AddComponentParameter(1, nameof(MudBlazor.MudIcon.ViewBox), logo.IconSvgData.ViewBox);
            builder.AddComponentParameter(2, nameof(MudBlazor.MudIcon.Icon), logo.IconSvgData.Paths);
            builder.AddComponentParameter(3, nameof(MudBlazor.MudIcon.Class), "workflowIconArea elbeRixLogoIcon");
            builder.AddComponentParameter(4, nameof(MudBlazor.MudIcon.Style), logoStyle.Style);
            builder.CloseComponent();
        }
    }
}
