/*
 * Renders a rounded MudAvatar inside a div and shows Text as its only content. All three CSS class
 * names are derived from the single Class parameter, so one base name styles the wrapper, the
 * avatar and the text together.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Framework.Util;
using static ElbeRix.Framework.Util.Actually;
using static ElbeRix.Framework.Util.MaybeExtensions;
using static Client.Web.Component.Shared.Misc.JsRuntimeExtensions;

namespace Client.Web.Component.Shared.Pages
{
    public class OrganizationLogoPlaceholder : ComponentBase
    {
        [Parameter] 
        public string Text { get; set; } = string.Empty;

        [Parameter] 
        public string Class { get; set; } = "organizationLogo";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", Class);
            builder.OpenComponent<MudAvatar>(2);
            builder.AddComponentParameter(3, "Rounded", true);
            // Suffixes build the inner class names. With the default "organizationLogo", the
            // avatar gets "organizationLogoInner" and the text gets "organizationLogoText".
            builder.AddComponentParameter(4, "Class", Class + "Inner");
            // Nested render fragments continue the same sequence numbering from 6 to 9 under the
            // avatar and the text component.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)((avatarBuilder) =>
            {
                avatarBuilder.OpenComponent<MudText>(6);
                avatarBuilder.AddComponentParameter(7, "Class", Class + "Text");
                avatarBuilder.AddAttribute(8, "ChildContent", (RenderFragment)((textBuilder) =>
                {
                    textBuilder.AddContent(9, Text);
                }));
                avatarBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
