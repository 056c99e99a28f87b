/*
 * Renders the view model's Text as one padded paragraph, with fixed dark-grey text on a light-grey
 * background, and renders nothing when no view model is available.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class ListPresentationCategoryControl : BaseControl<ListPresentationCategoryViewModel>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!TryGetViewModel(out var model))
        {
            return;
        }

        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "class", "pl-2 py-1");
        builder.AddAttribute(2, "style", "color: #444444; background-color: #ECEDEC");
        builder.AddContent(3, model.Text);
        builder.CloseElement();
    }
}
