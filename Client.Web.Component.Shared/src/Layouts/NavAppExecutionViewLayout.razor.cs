/*
 * Renders the routed body of NavApp execution pages inside a plain MudLayout. The render-tree
 * sequence numbers stay constant from render to render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Layouts
{
    public partial class NavAppExecutionViewLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudLayout>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(layout =>
            {
                layout.AddContent(2, Body);
            }));
            builder.CloseComponent();
        }
    }
}
