/*
 * Renders a fixed splash screen with the logo, a four-segment loading ring and a "Loading..."
 * caption inside a centered responsive column.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages;

public class LoadingPage : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"row\"><div class=\"col-lg-4 col-md-8 col-12 mx-auto\"><div class=\"splashScreen\"><img class=\"splashScreenLogo\" src=\"elberixflow-logo.svg\" alt=\"logo\">\r\n            <div class=\"splashLoadingRing\"><div></div><div></div><div></div><div></div></div>\r\n            <div class=\"starting-progress-text\">Loading...</div></div></div></div>");
    }
}
