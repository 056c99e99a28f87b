/*
 * Renders a link control as an outlined primary MudButton: its start icon comes from the link
 * kind, and its content stacks the large caption over an optional small one. A click goes to the
 * view model's OpenLink and focus to the base's ControlFocused; TakeFocus scrolls the control into
 * view before focusing it.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

/// <summary>
/// A link of a user step: a button with the icon of its kind (web, e-mail, phone), its large caption
/// and, under it, the small one. A click asks the presenter to open the link.
/// </summary>
public class LinkControl : BaseControl<LinkViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without a view model nothing is rendered, not even the button.
        if (!TryGetViewModel(out var model))
        {
            return;
        }

        builder.OpenComponent<MudButton>(0);
        // The id here and the onfocus handler below are added as attributes, not named parameters,
        // so MudButton receives them as unmatched values.
        builder.AddAttribute(1, "id", model.ControlId.ToString());
        builder.AddComponentParameter(2, "Class", "linkControl");
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "StartIcon", LinkIcon(model.LinkType));
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, model.OpenLink));
        builder.AddAttribute(7, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, ControlFocused));
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(9, "span");
            content.AddAttribute(10, "class", "linkControlText");
            content.OpenElement(11, "span");
            content.AddAttribute(12, "class", "linkControlLarge");
            content.AddContent(13, model.Large);
            content.CloseElement();
            // The small caption's span is left out when the text is null or empty, so no empty
            // line is rendered.
            if (!string.IsNullOrEmpty(model.Small))
            {
                content.OpenElement(14, "span");
                content.AddAttribute(15, "class", "linkControlSmall");
                content.AddContent(16, model.Small);
                content.CloseElement();
            }

            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Mail and Phone have icons of their own; every other kind, a web link included, falls back to
    /// the generic link icon.
    /// </summary>
    private static string LinkIcon(LinkType linkType) => linkType switch
    {
        LinkType.Mail => Icons.Material.Filled.Email,
        LinkType.Phone => Icons.Material.Filled.Phone,
        _ => Icons.Material.Filled.Link
    };

    /// <summary>
    /// Scrolling comes first, so the control is in view when focus moves to it.
    /// </summary>
    protected override async ValueTask TakeFocus()
    {
        await ScrollToControlAsync();
        await FocusControlAsync();
    }
}
