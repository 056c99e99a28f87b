/*
 * Draws a fixed loading placeholder for the local data panel: a title skeleton and a small
 * skeleton strip, followed by SkeletonRowCount placeholder rows. The component takes no parameters
 * and holds no state, so it renders the same tree every time. LocalDataView shows it while no
 * application is selected.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Home.MyData.LocalData
{
    public class LocalDataResourceViewSkeleton : ComponentBase
    {
        private const int SkeletonRowCount = 5;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "localDataInnerContainer");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "skeletonContainer loading");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "skeletonContainerSkeleton");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "localDataContent");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "display: flex; flex-direction: column; width: 100% !important;");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "localDataItemTitleContainer");
            builder.OpenComponent<MudSkeleton>(12);
            builder.AddComponentParameter(13, "Class", "localDataItemTitle");
            builder.AddComponentParameter(14, "Width", "80%");
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(15, "\r\n                    ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "style", "display: flex;");
            builder.OpenComponent<MudSkeleton>(18);
            builder.AddComponentParameter(19, "Width", "132px");
            builder.AddComponentParameter(20, "Height", "20px");
            builder.CloseComponent();
            builder.CloseElement();

            // These two lines close the flex column and then localDataContent, so the rows below
            // become its siblings inside skeletonContainerSkeleton.
            builder.CloseElement();
            builder.CloseElement();

            // Every iteration reuses sequence numbers 21 and 22, as Blazor expects inside loops.
            // Rows are matched by position, and the count is the constant 5, so each render
            // produces the same five rows.
            for (var row = 0; row < SkeletonRowCount; row++)
            {
                builder.OpenElement(21, "div");
                builder.OpenComponent<MyDataSkeletonLocalData>(22);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // These lines close skeletonContainerSkeleton, the loading container and the outer
            // localDataInnerContainer, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
