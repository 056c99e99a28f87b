// Stands in for Syncfusion.Blazor.SplitButtons' DropDownMenuItem: one item of a dropdown button's menu.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.SplitButtons;

public class DropDownMenuItem : ComponentBase
{
    [CascadingParameter]
    internal SfDropDownButton? Parent { get; set; }

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? Text { get; set; }

    [Parameter]
    public string? IconCss { get; set; }

    [Parameter]
    public Dictionary<string, object>? HtmlAttributes { get; set; }

    protected override void OnParametersSet()
    {
        Parent?.AddItem(this);
    }
}
