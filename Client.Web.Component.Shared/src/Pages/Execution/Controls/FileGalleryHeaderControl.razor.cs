/*
 * Shows the file gallery header by passing the view model's Title as the Prompt of a
 * ControlPrompt; with no bound view model nothing is rendered.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class FileGalleryHeaderControl : BaseControl<FileGalleryHeaderViewModel>
{
	public  FileGalleryHeaderControl()
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        FileGalleryHeaderViewModel model;

        if (TryGetViewModel(out model))
        {
            __builder.OpenComponent<ControlPrompt>(0);
            __builder.AddComponentParameter(1, "Prompt", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(model.Title));
            __builder.CloseComponent();
        }
    }
}
