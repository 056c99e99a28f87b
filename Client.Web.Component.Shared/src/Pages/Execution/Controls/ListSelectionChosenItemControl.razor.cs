/*
 * Renders one chosen entry of a list selection as a row: a narrow coloured bar, an optional image,
 * the entry's text and detail, and a small delete button, followed by a divider. The view model
 * supplies every value, and the row is skipped entirely when no view model is available. The image
 * comes either from a URL, shown in a plain img, or from a file source handed to ImagePreview. The
 * _imageLoadingFailed field links the img load events to the next render, which then chooses
 * between the image and the error icon.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class ListSelectionChosenItemControl : BaseControl<ListSelectionChosenItemViewModel>
{
    /// <summary>
    /// SVG path markup passed as the Icon parameter of MudIcon when the URL image fails to load.
    /// </summary>
    const string BrokenImageIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>";
    /// <summary>
    /// SVG path markup used as the delete button's Icon.
    /// </summary>
    const string TimesIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.3 5.71c-.39-.39-1.02-.39-1.41 0L12 10.59 7.11 5.7c-.39-.39-1.02-.39-1.41 0-.39.39-.39 1.02 0 1.41L10.59 12 5.7 16.89c-.39.39-.39 1.02 0 1.41.39.39 1.02.39 1.41 0L12 13.41l4.89 4.89c.39.39 1.02.39 1.41 0 .39-.39.39-1.02 0-1.41L13.41 12l4.89-4.89c.38-.38.38-1.02 0-1.4z\"/>";

    /// <summary>
    /// Set by the img onerror handler and cleared by its onload handler; read on the next render to
    /// choose between the img and the error icon.
    /// </summary>
    bool _imageLoadingFailed = false;
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        if (TryGetViewModel(out var model))
        {
            // Sequence numbers are fixed per source position so Blazor's diffing can match
            // elements between renders; reusing or reordering them can make it rebuild or mismatch
            // parts of the tree.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "style", "display: flex; align-items: center; padding-top: 4px; padding-bottom: 4px");
            __builder.OpenElement(2, "div");
            __builder.OpenElement(3, "div");
            // With no colour the style is empty, so this empty div gets no size and no visible
            // bar.
            __builder.AddAttribute(4, "style", ListSelectionItemStyle(model.ItemColor));
            __builder.CloseElement();
            __builder.CloseElement();

            // A URL takes precedence over a file source, and with neither present no image block
            // is rendered.
            if (model.UrlSource.TryGetValue(out var url))
            {
                if (_imageLoadingFailed)
                {
                    __builder.OpenElement(5, "div");
                    __builder.AddAttribute(6, "class", "listSelectionErrorImage");
                    __builder.OpenComponent<MudIcon>(7);
                    __builder.AddComponentParameter(8, "Icon", BrokenImageIcon);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(9, "div");
                    __builder.AddAttribute(10, "style", "height: 50px; margin-right:16px");
                    __builder.OpenElement(11, "img");
                    __builder.AddAttribute(12, "src", url);
                    // Passing this as the receiver makes the component re-render after the handler
                    // runs, so the flag change swaps the img for the error icon.
                    __builder.AddAttribute(13, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, HandleImageLoadingFailed));
                    // A later successful load clears the flag, and the same re-render restores
                    // normal display.
                    __builder.AddAttribute(14, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, ResetImageLoadingFailedState));
                    __builder.AddAttribute(15, "class", "listSelectionImage");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            else if (model.FileSource.TryGetValue(out var imgFunction))
            {
                __builder.OpenElement(16, "div");
                __builder.AddAttribute(17, "style", "height: 50px; margin-right:16px");
                __builder.OpenComponent<ImagePreview>(18);
                // ImagePreview shows its own error state through the wrapper class, so this branch
                // does not use _imageLoadingFailed.
                __builder.AddComponentParameter(19, "GetImageTaskToDisplay", imgFunction);
                __builder.AddComponentParameter(20, "ImageLoadingFailedWrapperCssClass", "listSelectionErrorImage");
                __builder.AddComponentParameter(21, "CssClass", "listSelectionImage");
                __builder.CloseComponent();
                __builder.CloseElement();
            }

            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "class", "listSelectionItemTextContainer");
            __builder.OpenComponent<MudText>(24);
            __builder.AddComponentParameter(25, "Typo", Typo.body2);
            // The child content is a separate render fragment with its own sequence numbers.
            __builder.AddAttribute(26, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(27, model.Text)));
            __builder.CloseComponent();
            __builder.AddMarkupContent(28, "\r\n            ");
            __builder.OpenComponent<MudText>(29);
            __builder.AddComponentParameter(30, "Typo", Typo.body2);
            __builder.AddComponentParameter(31, "Style", "white-space: normal");
            __builder.AddAttribute(32, "ChildContent", (RenderFragment)(detailBuilder => detailBuilder.AddContent(33, model.Detail)));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(34, "\r\n        ");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "listSelectionDeleteButton");
            __builder.OpenComponent<MudIconButton>(37);
            __builder.AddComponentParameter(38, "Size", Size.Small);
            __builder.AddComponentParameter(39, "Icon", TimesIcon);
            __builder.AddComponentParameter(40, "Edge", Edge.Start);
            // Delete is wrapped with this as the receiver, so the component re-renders once the
            // delete handler finishes.
            __builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, model.Delete));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(42, "\r\n    ");
            __builder.OpenComponent<MudDivider>(43);
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Builds the inline style for the coloured bar, which is 50px tall and 5px wide, from the
    /// optional item colour.
    /// </summary>
    string ListSelectionItemStyle(IMaybe<ColorCode> selectionColor)
    {
        // An absent colour yields an empty style instead of a bar without a background.
        if (!selectionColor.TryGetValue(out var color)) return string.Empty;
        return $"height: 50px; width: 5px; margin-right: 8px; background-color: {color.ToWebColor()}; border-radius: 1px";
    }

    /// <summary>
    /// Runs on the img error event; the re-render that follows shows the error icon in place of the
    /// image.
    /// </summary>
    void HandleImageLoadingFailed()
    {
        _imageLoadingFailed = true;
    }

    void ResetImageLoadingFailedState()
    {
        _imageLoadingFailed = false;
    }
}
