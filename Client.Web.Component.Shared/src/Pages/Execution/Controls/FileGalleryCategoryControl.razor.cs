/*
 * Shows a category heading as an outlined paper with the model's title and an icon chosen by the
 * model's Collapsed state. Clicking anywhere on the paper reports focus and calls Collapse on the
 * model.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class FileGalleryCategoryControl : BaseControl<FileGalleryCategoryViewModel>
{
	public  FileGalleryCategoryControl()
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        FileGalleryCategoryViewModel model;

        // With no bound view model the control renders nothing.
        if (TryGetViewModel(out model))
        {
            __builder.OpenComponent<MudBlazor.MudPaper>(0);
            __builder.AddComponentParameter(1, "Outlined", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(2, "Class", "fileGalleryFileContainer fileGalleryCategoryContainer");
            // The handler closes over the model read during this render, so a click acts on the
            // model that was bound when the tree was last built.
            __builder.AddComponentParameter(3, "onclick", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Action(() => { OnClick(model);  } )));
            __builder.AddAttribute(4, "ChildContent", (System.MulticastDelegate)new Microsoft.AspNetCore.Components.RenderFragment(__builder2 => {
                __builder2.OpenComponent<MudBlazor.MudText>(5);
                __builder2.AddComponentParameter(6, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.h6));
                __builder2.AddComponentParameter(7, "Style", "display: inline-block;");
                __builder2.AddAttribute(8, "ChildContent", (System.MulticastDelegate)new Microsoft.AspNetCore.Components.RenderFragment(__builder3 => {
                    __builder3.AddContent(9, model.Title);
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(10, "\r\n        ");
                __builder2.OpenComponent<MudBlazor.MudIcon>(11);
                // The icon string is picked anew on each render, so it only follows Collapsed once
                // the control renders again.
                __builder2.AddComponentParameter(12, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(FileCategoryIcon(model)));
                __builder2.AddComponentParameter(13, "Class", "fileGalleryCategoryIcon");
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }

    private string FileCategoryIcon(FileGalleryCategoryViewModel model)
	{
		// An expanded category gets the first path and a collapsed one gets the second.
		if(!model.Collapsed)
		{
			return "<path d=\"M8.12 14.71 12 10.83l3.88 3.88c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L12.7 8.71c-.39-.39-1.02-.39-1.41 0L6.7 13.3c-.39.39-.39 1.02 0 1.41.39.38 1.03.39 1.42 0z\"/>";
		}

		return "<path d=\"M8.12 9.29 12 13.17l3.88-3.88c.39-.39 1.02-.39 1.41 0 .39.39.39 1.02 0 1.41l-4.59 4.59c-.39.39-1.02.39-1.41 0L6.7 10.7c-.39-.39-.39-1.02 0-1.41.39-.38 1.03-.39 1.42 0z\"/>";
	}

	private void OnClick(FileGalleryCategoryViewModel model)
	{
		ControlFocused();
		
		// Collapse is called on every click whatever the current state; the view model decides
		// what the click changes.
		model.Collapse();
	}
}
