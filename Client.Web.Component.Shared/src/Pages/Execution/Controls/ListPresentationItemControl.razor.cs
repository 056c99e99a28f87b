/*
 * Renders one list item as a clickable block with an optional coloured dot, a large text line and
 * an optional small text line. The dot comes from ItemStyle when it has a value; otherwise a white
 * dot is drawn when MakeItemStyleSpace is set, keeping the text aligned with styled items.
 * ClickStyle adds a pointer cursor only for hyperlinked items, while the click handler is attached
 * either way.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public partial class ListPresentationItemControl : BaseControl<ListPresentationItemViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "style", ClickStyle(model!));
            __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, model!.Click));
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "style", "display: inline-block; vertical-align: top;");
            if (model.ItemStyle.TryGetValue(out var colorCode))
            {
                __builder.OpenElement(5, "span");
                __builder.AddAttribute(6, "class", "dot");
                // ToWebColor supplies the CSS colour value that is placed inline as the dot's
                // background.
                __builder.AddAttribute(7, "style", "background-color: " + colorCode.ToWebColor() + ";");
                __builder.CloseElement();
            }
            else if (model.MakeItemStyleSpace)
            {
                __builder.AddMarkupContent(8, "<span class=\"dot\" style=\"background-color: white;\"></span>");
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(9, "\r\n        ");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "style", "display: inline-block;");
            __builder.OpenElement(12, "p");
            __builder.AddContent(13, model.LargeText);
            __builder.CloseElement();
            // The second paragraph is left out for null, empty or whitespace-only SmallText, so no
            // blank line is drawn.
            if (!string.IsNullOrWhiteSpace(model.SmallText))
            {
                __builder.OpenElement(14, "p");
                __builder.AddContent(15, model.SmallText);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
    }

    string ClickStyle(ListPresentationItemViewModel model)
    {
        if (!model.HasHyperlink)
        {
            // An empty string leaves the style attribute empty, so the default cursor applies.
            return string.Empty;
        }
        return "cursor: pointer;";
    }
}
