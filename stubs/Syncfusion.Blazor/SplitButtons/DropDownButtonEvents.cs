// Stands in for Syncfusion.Blazor.SplitButtons' DropDownButtonEvents: hands its callbacks to the button it sits in.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.SplitButtons;

public class DropDownButtonEvents : ComponentBase
{
    [CascadingParameter]
    internal SfDropDownButton? Parent { get; set; }

    [Parameter]
    public EventCallback<OpenCloseMenuEventArgs> Opened { get; set; }

    [Parameter]
    public EventCallback<MenuEventArgs> ItemSelected { get; set; }

    protected override void OnParametersSet()
    {
        if (Parent != null)
            Parent.Events = this;
    }
}
