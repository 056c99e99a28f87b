/*
 * Renders an icon as one or two stacked MudIcon components, with SVG view box, paths and style all
 * supplied by the injected icon helper. The main icon is always drawn. A secondary icon is added
 * only when the helper's Maybe result for the same Icon and IconColor has a value. Both icons
 * share Class, IconColor and Size. Before each render, OnParametersSet normalizes an empty color
 * to "currentColor" and appends the workflowIconArea class.
 */
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using static ElbeRix.Framework.Util.MaybeExtensions;

namespace Client.Web.Component.Shared.Pages
{
    public class IconComponent: ComponentBase
    {
        [Inject] 
        private IIconSvgHelper IconSvgHelper { get; set; } = null!;
        
        [Parameter] 
        public string Icon { get; set; } = string.Empty;

        [Parameter] 
        public string IconColor { get; set; } = "currentColor";

        [Parameter] 
        public Color Color { get; set; } = Color.Inherit;
        
        [Parameter] 
        public int Size { get; set; } = 64;

        [Parameter] 
        public string Class { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var iconMain = IconSvgHelper.GetIconMain(Icon, IconColor);
            builder.OpenComponent<MudIcon>(0);
            // Color is the MudBlazor palette color and is passed separately from IconColor, which
            // only feeds the helper's path and style lookup.
            builder.AddComponentParameter(1, "Color", Color);
            builder.AddComponentParameter(2, "ViewBox", iconMain.IconSvgData.ViewBox);
            builder.AddComponentParameter(3, "Icon", iconMain.IconSvgData.Paths);
            builder.AddComponentParameter(4, "Class", Class);
            builder.AddComponentParameter(5, "Style", IconSvgHelper.GetIconStyle(iconMain, IconColor, Size).Style);
            builder.CloseComponent();

            // The secondary icon is drawn after the main one with its own sequence numbers, 6 to
            // 10. The diffing stays stable whether or not this branch runs on a given render.
            if (IconSvgHelper.GetIconSecondary(Icon, IconColor).TryGetValue(out var iconSecondary))
            {
                builder.OpenComponent<MudIcon>(6);
                builder.AddComponentParameter(7, "ViewBox", iconSecondary.IconSvgData.ViewBox);
                builder.AddComponentParameter(8, "Icon", iconSecondary.IconSvgData.Paths);
                builder.AddComponentParameter(9, "Class", Class);
                // The style is computed from the secondary icon's own data, so its size and color
                // handling can differ from the main icon even with the same Size.
                builder.AddComponentParameter(10, "Style", IconSvgHelper.GetIconStyle(iconSecondary, IconColor, Size).Style);
                builder.CloseComponent();
            }
        }

        protected override void OnParametersSet()
        {
            // An empty color is replaced before rendering, so both helper calls in BuildRenderTree
            // get "currentColor" instead.
            if (string.IsNullOrEmpty(IconColor))
            {
                IconColor = "currentColor";
            }
            
            Class += " workflowIconArea";
            
            base.OnParametersSet();
        }
    }
}
