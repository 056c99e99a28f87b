// Stands in for Syncfusion.Blazor.SplitButtons' menu event arguments.
namespace Syncfusion.Blazor.SplitButtons;

public class MenuEventArgs
{
    public DropDownMenuItem Item { get; set; } = null!;
}

public class OpenCloseMenuEventArgs
{
}
