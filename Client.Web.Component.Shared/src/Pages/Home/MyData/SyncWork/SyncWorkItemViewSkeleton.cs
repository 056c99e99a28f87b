/*
 * Static loading placeholder that SyncWorkView shows in the detail column while no execution is
 * selected. It draws a title skeleton at 80% width, a 132×20px skeleton beneath it, and five
 * MyDataSkeletonLocalData rows. It takes no parameters and keeps no state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork
{
    public class SyncWorkItemViewSkeleton : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "localDataInnerContainer");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "skeletonContainer loading");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "skeletonContainerSkeleton");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "localDataContent");
            __builder.OpenElement(8, "div");
            // Stacks the title skeleton and the smaller skeleton vertically across the full width.
            __builder.AddAttribute(9, "style", "display: flex; flex-direction: column; width: 100% !important;");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "localDataItemTitleContainer");
            __builder.OpenComponent<global::MudBlazor.MudSkeleton>(12);
            __builder.AddComponentParameter(13, "Class", (object)"localDataItemTitle");
            __builder.AddComponentParameter(14, "Width", (object)"80%");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(15, "\r\n                    ");
            __builder.OpenElement(16, "div");
            __builder.AddAttribute(17, "style", "display: flex;");
            __builder.OpenComponent<global::MudBlazor.MudSkeleton>(18);
            __builder.AddComponentParameter(19, "Width", (object)"132px");
            __builder.AddComponentParameter(20, "Height", (object)"20px");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The rows are opened after localDataContent has closed, so they sit as its siblings
            // inside skeletonContainerSkeleton. All five share sequence numbers 21 and 22.
            for (int i = 0; i < 5; i++)
            {
                __builder.OpenElement(21, "div");
                __builder.OpenComponent<global::Client.Web.Component.Shared.Pages.Home.MyData.MyDataSkeletonLocalData>(22);
                __builder.CloseComponent();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }
}
