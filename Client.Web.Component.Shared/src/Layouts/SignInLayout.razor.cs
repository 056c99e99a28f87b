/*
 * Places the routed page body in a div with class loginPageContainer. That div sits inside a
 * small-width MudContainer, which sits inside a MudLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Layouts
{
    public partial class SignInLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<MudContainer>(2);
                // MaxWidth.Small limits how wide the container grows. It is passed as a component
                // parameter, while the inner div's class is a plain HTML attribute.
                layout.AddComponentParameter(3, "MaxWidth", MaxWidth.Small);
                layout.AddAttribute(4, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenElement(5, "div");
                    container.AddAttribute(6, "class", "loginPageContainer");
                    container.AddContent(7, Body);
                    container.CloseElement();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
