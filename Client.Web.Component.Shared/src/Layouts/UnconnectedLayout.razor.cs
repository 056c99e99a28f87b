/*
 * Centres the page body horizontally and vertically. The nesting is MudLayout, then a small
 * MudContainer, then a wrapper div, then a flex row one viewport tall. In that row, an empty
 * spacer sits on each side of the body, and the body's div is aligned to the vertical centre.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Layouts
{
    public partial class UnconnectedLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<MudContainer>(2);
                layout.AddComponentParameter(3, "Class", "loginPageContainer");
                layout.AddComponentParameter(4, "MaxWidth", MaxWidth.Small);
                layout.AddAttribute(5, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenElement(6, "div");
                    container.AddAttribute(7, "class", "loginPageContainer");
                    // xs and md are written as plain attributes on an HTML div, not as grid
                    // component parameters. The browser receives them as ordinary attributes.
                    container.AddAttribute(8, "xs", "12");
                    container.AddAttribute(9, "md", "6");

                    container.OpenElement(10, "div");
                    container.AddAttribute(11, "class", "loginPageContainer d-flex py-2 px-1");
                    // The 100vh height gives the flex row the full viewport height.
                    // align-self-center on the body's div then centres it vertically within that
                    // height.
                    container.AddAttribute(12, "style", "height:100vh");
                    // This spacer uses ml-auto and the matching one after the body uses mr-auto.
                    // The two take up the free horizontal space, which leaves the body's div in
                    // the middle.
                    container.AddMarkupContent(13, "<div class=\"pa-2 ml-auto\"></div>\r\n                ");

                    container.OpenElement(14, "div");
                    container.AddAttribute(15, "class", "pa-2 mx-2 align-self-center");
                    container.AddContent(16, Body);
                    container.CloseElement();

                    container.AddMarkupContent(17, "\r\n                <div class=\"pa-2 mr-auto\"></div>");
                    container.CloseElement();

                    container.CloseElement();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
