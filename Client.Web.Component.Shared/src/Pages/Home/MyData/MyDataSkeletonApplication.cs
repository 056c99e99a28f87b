/*
 * Renders a fixed loading placeholder shaped like one application row: a 38px circle beside a
 * column with two full-width bars, 24px and 20px tall. It takes no parameters and keeps no state,
 * so every instance draws the same markup. SyncWorkApplicationView draws ten of these while its
 * list is null or busy. The row reuses the list-item and applicationCardTitle classes so the
 * placeholder picks up the same layout rules as loaded rows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Home.MyData;

public class MyDataSkeletonApplication : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Each builder call's sequence number is fixed for its position in the tree, not for its
        // value, so the renderer can diff this tree against the previous one. A new node needs its
        // own new number.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "id", "myDataApplicationContainer");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "globalSearchListItem");
        __builder.AddAttribute(4, "style", "padding: 8px;");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "globalSearchListItemContainer");
        __builder.AddAttribute(7, "style", "width: 90% !important;");
        __builder.OpenElement(8, "div");
        __builder.OpenComponent<MudSkeleton>(9);
        // The circle stands in for the status badge, and the same 38px on both axes keeps it
        // round.
        __builder.AddComponentParameter(10, "SkeletonType", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.SkeletonType>(global::MudBlazor.SkeletonType.Circle));
        __builder.AddComponentParameter(11, "Width", (object) "38px");
        __builder.AddComponentParameter(12, "Height", (object) "38px");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\r\n            ");
        __builder.OpenElement(14, "div");
        __builder.AddAttribute(15, "style", "padding: 0 16px; width: inherit !important;");
        __builder.OpenElement(16, "div");
        __builder.OpenComponent<MudSkeleton>(17);
        // The first bar stands for the title line and the second, 20px bar for the description
        // line. The preload classes give each bar its own placeholder styling.
        __builder.AddComponentParameter(18, "Class", (object) "applicationCardTitle textOverflowStyleOneRow preloadApplicationTitle");
        __builder.AddComponentParameter(19, "Width", (object) "100%");
        __builder.AddComponentParameter(20, "Height", (object) "24px");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(21, "\r\n                ");
        __builder.OpenElement(22, "div");
        __builder.OpenComponent<MudSkeleton>(23);
        __builder.AddComponentParameter(24, "Class", (object) "applicationCardTitle textOverflowStyleOneRow preloadApplicationDescription");
        __builder.AddComponentParameter(25, "Width", (object) "100%");
        __builder.AddComponentParameter(26, "Height", (object) "20px");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
