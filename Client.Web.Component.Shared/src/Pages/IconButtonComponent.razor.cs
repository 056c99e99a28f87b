/*
 * Renders a MudIconButton whose SVG paths and inline style come from the injected icon helper,
 * which resolves the main icon for the current Icon and IconColor on every render. OnParametersSet
 * runs before each render: it swaps an empty color for "currentColor" and appends the
 * workflowIconArea class, so BuildRenderTree always sees both adjustments.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Client.Web.Component.Shared.Services;

namespace Client.Web.Component.Shared.Pages
{
    public class IconButtonComponent: ComponentBase
    {
        [Inject] 
        private IIconSvgHelper IconSvgHelper { get; set; } = null!;
        
        [Parameter] 
        public string Icon { get; set; } = string.Empty;

        [Parameter] 
        public string IconColor { get; set; } = "currentColor";
        
        [Parameter] 
        public int Size { get; set; } = 40;

        [Parameter] 
        public string Class { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var iconMain = IconSvgHelper.GetIconMain(Icon, IconColor);
            builder.OpenComponent<MudIconButton>(0);
            builder.AddComponentParameter(1, "Icon", iconMain.IconSvgData.Paths);
            builder.AddComponentParameter(2, "Class", Class);
            builder.AddComponentParameter(3, "Style", IconSvgHelper.GetIconStyle(iconMain, IconColor, Size).Style);
            builder.CloseComponent();
        }
        
        protected override void OnParametersSet()
        {
            // A null or empty color from the parent falls back to the property's own default, so
            // the helper always receives a non-empty color string.
            if (string.IsNullOrEmpty(IconColor))
            {
                IconColor = "currentColor";
            }
            
            // Appends to whatever Class holds at this moment, so the rendered class list carries
            // workflowIconArea alongside any caller classes.
            Class += " workflowIconArea";
            
            base.OnParametersSet();
        }
    }
}
