/*
 * Renders one file as a clickable card with an icon chosen by file type, the file name, and edit
 * and delete buttons that appear only when the model's IsAnnotationEditable and IsDeletable flags
 * are set. Clicking the card reports focus and asks the model to preview the file, and the two
 * buttons call Edit and Delete. The icon element has an id unique to each instance and a tabindex,
 * so it can take keyboard focus; Enter passes that id to a JavaScript function. While
 * IsDownloading is true, an overlay with a spinner covers the card and the cursor changes from
 * pointer to default.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class FileGalleryFileControl : BaseControl<FileGalleryFileViewModel>
{
	public  FileGalleryFileControl()
    {
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        FileGalleryFileViewModel model;

        // With no bound view model the control renders nothing.
        if (TryGetViewModel(out model))
        {
            __builder.OpenComponent<MudBlazor.MudPaper>(0);
            __builder.AddComponentParameter(1, "Outlined", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(2, "Style", "box-shadow: 0 0.1px 0 0.1px !important");
            __builder.AddComponentParameter(3, "Class", "fileGalleryFileControlItem");
            // The lambda captures the model read in this render, so a click previews the model
            // that was bound when the tree was built.
            __builder.AddComponentParameter(4, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, new Action(() => {CardClicked(model); } )));
            __builder.AddAttribute(5, "ChildContent", (System.MulticastDelegate)new RenderFragment(__builder2 => {
                __builder2.OpenComponent<MudBlazor.MudCard>(6);
                // The cursor style depends on IsDownloading and is worked out again on each
                // render.
                __builder2.AddComponentParameter(7, "Style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(CardStyle(model)));
                __builder2.AddComponentParameter(8, "Class", "fileGalleryFileContainer");
                __builder2.AddAttribute(9, "ChildContent", (System.MulticastDelegate)new RenderFragment(__builder3 => {
                    __builder3.OpenComponent<MudBlazor.MudCardContent>(10);
                    __builder3.AddComponentParameter(11, "Class", "fileGalleryFileIconContainer");
                    __builder3.AddAttribute(12, "ChildContent", (System.MulticastDelegate)new RenderFragment(__builder4 => {
                        __builder4.OpenElement(13, "div");
                        __builder4.AddAttribute(14, "style", "flex-grow: 1; display: flex;align-items: center;");
                        __builder4.OpenElement(15, "div");
                        __builder4.AddAttribute(16, "class", "fileGalleryFileIcon");
                        // Each instance gets its own id, so the JavaScript call in HandleKeyDown
                        // can find this card's element even when many cards are on the page.
                        __builder4.AddAttribute(17, "id", _elementId);
                        // tabindex 0 puts the icon div in the tab order, which it needs to receive
                        // the keydown events handled below.
                        __builder4.AddAttribute(18, "tabindex", "0");
                        __builder4.AddAttribute(19, "onkeydown", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>((object)this, new Func<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs, System.Threading.Tasks.Task>(HandleKeyDown)));
                        __builder4.OpenComponent<MudBlazor.MudIcon>(20);
                        __builder4.AddComponentParameter(21, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Icon(model)));
                        __builder4.AddComponentParameter(22, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Inherit));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(23, "\r\n                    ");
                        __builder4.OpenComponent<MudBlazor.MudText>(24);
                        __builder4.AddComponentParameter(25, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.body2));
                        __builder4.AddComponentParameter(26, "Class", "fileGalleryFileName");
                        __builder4.AddAttribute(27, "ChildContent", (System.MulticastDelegate)new RenderFragment(__builder5 => {
                            __builder5.AddContent(28, model.Name);
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(29, "\r\n                ");
                        __builder4.OpenElement(30, "div");
                        __builder4.AddAttribute(31, "class", "right-content");
                        // The edit button is part of the tree only while IsAnnotationEditable is
                        // true; otherwise nothing is rendered in its place.
                        if (model.IsAnnotationEditable)
                        {
                            __builder4.OpenElement(32, "div");
                            __builder4.AddAttribute(33, "class", "fileGalleryFileEditButton");
                            __builder4.OpenComponent<MudBlazor.MudIconButton>(34);
                            __builder4.AddComponentParameter(35, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M3 17.46v3.04c0 .28.22.5.5.5h3.04c.13 0 .26-.05.35-.15L17.81 9.94l-3.75-3.75L3.15 17.1c-.1.1-.15.22-.15.36zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"));
                            __builder4.AddComponentParameter(36, "Edge", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Edge>(MudBlazor.Edge.Start));
                            __builder4.AddComponentParameter(37, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Action(() => {OnEditClick(model); } ))));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }

                        // Likewise, the delete button is rendered only while IsDeletable is true.
                        if (model.IsDeletable)
                        {
                            __builder4.OpenElement(38, "div");
                            __builder4.AddAttribute(39, "class", "fileGalleryFileDeleteButton");
                            __builder4.OpenComponent<MudBlazor.MudIconButton>(40);
                            __builder4.AddComponentParameter(41, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>"));
                            __builder4.AddComponentParameter(42, "Edge", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Edge>(MudBlazor.Edge.Start));
                            __builder4.AddComponentParameter(43, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Action(() => {OnDeleteClick(model); } ))));
                            __builder4.CloseComponent();
                            __builder4.CloseElement();
                        }
                        __builder4.CloseElement();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(44, "\r\n            ");
                    __builder3.OpenComponent<MudBlazor.MudOverlay>(45);
                    // Absolute keeps the dark overlay positioned within the card rather than
                    // across the page, and Visible follows IsDownloading.
                    __builder3.AddComponentParameter(46, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(model.IsDownloading));
                    __builder3.AddComponentParameter(47, "DarkBackground", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder3.AddComponentParameter(48, "Absolute", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                    __builder3.AddAttribute(49, "ChildContent", (System.MulticastDelegate)new RenderFragment(__builder4 => {
                        __builder4.OpenComponent<MudBlazor.MudProgressCircular>(50);
                        __builder4.AddComponentParameter(51, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Color>(MudBlazor.Color.Primary));
                        __builder4.AddComponentParameter(52, "Indeterminate", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
    }

    [Inject]
    private IJSRuntime Js { get; set; }

    /// <summary>
    /// Built once per instance from a new Guid, so the id stays stable across re-renders of the
    /// same component.
    /// </summary>
    private readonly string _elementId = $"fileGallery-{Guid.NewGuid().ToShortGuid()}";

	/// <summary>
	/// Only FileGalleryFileType.Image gets the first path; every other type, including any value
	/// added later, falls into the else branch.
	/// </summary>
	private string Icon(FileGalleryFileViewModel model)
	{
        string icon;

        // Only Image gets the image icon. Every other file type gets the document icon.
        if (model.FileType == ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.FileGalleryFileType.Image)
        {
            icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 5v14H5V5h14m0-2H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-4.86 8.86l-3 3.87L9 13.14 6 17h12l-3.86-5.14z\"/>";
        }
        else
        {
            icon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M8 16h8v2H8zm0-4h8v2H8zm6-10H6c-1.1 0-2 .9-2 2v16c0 1.1.89 2 1.99 2H18c1.1 0 2-.9 2-2V8l-6-6zm4 18H6V4h7v5h5v11z\"/>";
        }

        return icon;
	}

	private string CardStyle(FileGalleryFileViewModel model)
	{
		// For example, a downloading file gives "cursor: default;" and any other file gives
		// "cursor: pointer;".
		return $"cursor: {MousePointer(model)};";
	}

	private string MousePointer(FileGalleryFileViewModel model)
	{
        if (model.IsDownloading)
        {
            return "default";
        }

        return "pointer";
    }

	/// <summary>
	/// Focus is reported before Preview runs, so the control counts as focused even if Preview
	/// fails.
	/// </summary>
	private void CardClicked(FileGalleryFileViewModel model)
	{
		ControlFocused();
		model.Preview();
    }

    private async Task HandleKeyDown(KeyboardEventArgs args)
	{
		// Key repeats from a held key are ignored, so holding Enter makes one call rather than a
		// stream of calls.
		if(args.Repeat)
		{
			return;
		}

        if (args.Key == "Enter")
		{
            // Only Enter is handled; the element id is passed to the JavaScript function
            // onClickElement, which must be defined on the page or the call fails.
            await Js.InvokeVoidAsync("onClickElement", _elementId);
        }
	}

	private void OnDeleteClick(FileGalleryFileViewModel model)
	{
        // As with the card, focus is reported before the model action.
        ControlFocused();
        model.Delete();
    }

	private void OnEditClick(FileGalleryFileViewModel model)
	{
        // Edit is called only from the button, which exists only when IsAnnotationEditable is true
        // at render time.
        ControlFocused();
        model.Edit();
	}
}
