// Stands in for Syncfusion.Blazor.SplitButtons' DropDownMenuItems: the list of a dropdown button's items.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.SplitButtons;

public class DropDownMenuItems : ComponentBase
{
    [CascadingParameter]
    internal SfDropDownButton? Parent { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    protected override void OnParametersSet()
    {
        Parent?.Items.Clear();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
    }
}
