// Stands in for Syncfusion.Blazor.Navigations' toolbar item model, its click arguments and enums.
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Navigations;

public enum ItemAlign { Left, Right, Center }

public enum OverflowOption { None, Show, Hide }

public enum ItemType { Button, Separator, Spacer, Input }

public class ItemModel
{
    public ItemAlign Align { get; set; }
    public string? CssClass { get; set; }
    public bool Disabled { get; set; }
    public Dictionary<string, object>? HtmlAttributes { get; set; }
    public string? Id { get; set; }
    public OverflowOption Overflow { get; set; }
    public string? PrefixIcon { get; set; }
    public bool ShowAlwaysInPopup { get; set; }
    public string? SuffixIcon { get; set; }
    public string? Text { get; set; }
    public string? TooltipText { get; set; }
    public string? TabIndex { get; set; }
    public ItemType Type { get; set; }
    public bool Visible { get; set; } = true;
    public string? Width { get; set; }
    public string? ShowTextOn { get; set; }
}

public class ClickEventArgs
{
    public bool Cancel { get; set; }
    public ItemModel Item { get; set; } = null!;
    public string? Name { get; set; }
    public MouseEventArgs? OriginalEvent { get; set; }
}
