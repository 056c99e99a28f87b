/*
 * Renders a fixed loading placeholder for one local data entry: nested myDataLocalData containers
 * around a flex row with two skeleton bars. The row is 90% wide with a 10px gap, and each bar asks
 * for 50%. Their sum is larger than the row, so flex shrinking takes up the gap.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Home.MyData;

public class MyDataSkeletonLocalData : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", "margin-bottom: 8px;");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "myDataLocalDataResource");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "myDataLocalDataInnerContainer");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "class", "myDataLocalDataTextContainer");
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "style", "width: 90%; display: flex; gap: 10px;");
        // No Height parameter is set on either bar, unlike the application skeleton, so both keep
        // the component's own default height.
        __builder.OpenComponent<MudSkeleton>(10);
        __builder.AddComponentParameter(11, "Width", (object) "50%");
        __builder.CloseComponent();
        __builder.AddMarkupContent(12, "\r\n                    ");
        __builder.OpenComponent<MudSkeleton>(13);
        __builder.AddComponentParameter(14, "Width", (object) "50%");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
