/*
 * Shows an image selection header by passing the view model's Prompt to a ControlPrompt; with no
 * bound view model the control renders nothing.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class ImageSelectionHeaderControl : BaseControl<ImageSelectionHeaderViewModel>
{
    public ImageSelectionHeaderControl()
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        ImageSelectionHeaderViewModel model;

        if (TryGetViewModel(out model))
        {
            __builder.OpenComponent<Client.Web.Component.Shared.Pages.Execution.Controls.ControlPrompt>(0);
            // This control reads Prompt, while the file gallery header reads Title.
            __builder.AddComponentParameter(1, "Prompt", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(model.Prompt));
            __builder.CloseComponent();
        }
    }
}
