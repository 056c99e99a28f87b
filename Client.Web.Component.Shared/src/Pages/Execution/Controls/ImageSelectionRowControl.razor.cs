/*
 * Renders one row of an image selection control as a MudGrid that holds a left tile and, when the
 * view model supplies one, a right tile. Each tile shows its item's image in one of three ways:
 * from an icon source in an img, from a file source through ImagePreview, or as an error icon when
 * neither exists. The item's title serves as both caption and tooltip. A click on a tile, or Enter
 * without Ctrl while it has focus, calls ControlFocused and then flips the item's selected state,
 * and PaperStyle reads that state on the next render to draw the border.
 */
namespace Client.Web.Component.Shared.Pages.Execution.Controls;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection;
using ElbeRix.Framework.Util;
using System.IO;
using Client.Web.Component.Shared.Components;
using Client.ViewModels.Controls;

/// <summary>
/// Selection state lives on the ImageItem objects from the view model. This class keeps only the
/// two per-tile image failure flags and derives everything else from the model at each render.
/// </summary>
public class ImageSelectionRowControl : BaseControl<ImageSelectionRowViewModel>
{
    /// <summary>
    /// Indicates whether the left tile's image failed to load.
    /// </summary>
    private bool _leftImageLoadingFailed = false;

    /// <summary>
    /// Indicates whether the right tile's image failed to load.
    /// </summary>
    private bool _rightImageLoadingFailed = false;

    /// <inheritdoc/>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Nothing renders if no view model is available or it has no left item, so a row always
        // starts with a left tile. The right item is optional and is checked separately further
        // down.
        if(TryGetViewModel(out var model) && model.LeftItem is not null)
        {
            // Blazor's diff uses each number passed to the builder as a fixed sequence position to
            // match frames between renders. Each call site keeps its own constant number, and the
            // right tile uses its own range starting at 53 so none of its positions collide with
            // the left tile's.
            __builder.OpenComponent<global::MudBlazor.MudGrid>(0);
            __builder.AddComponentParameter(1, "Style", "padding-bottom: 8px;");
            __builder.AddAttribute(2, "ChildContent",
                (RenderFragment)((__builder2) =>
                {
                    // Left tile: it differs from the right tile only in the padding-right style
                    // and in reading model.LeftItem through the model rather than a local.
                    __builder2.OpenComponent<global::MudBlazor.MudItem>(3);
                    // xs 6 gives the tile half of the grid's twelve columns, so two tiles fill one
                    // row. When there is no right item, the left tile still takes only the left
                    // half.
                    __builder2.AddComponentParameter(4, "xs", 6);
                    #pragma warning disable 8073, 3016, 2014
                    // The lambda reads model.LeftItem when the click fires, not when the tile was
                    // built. It is bound to this component as receiver, so Blazor routes the event
                    // through this component's event handling.
                    __builder2.AddComponentParameter(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClicked(model.LeftItem)));
                    __builder2.AddComponentParameter(6, "Style", "padding-right: 0");
                    // Keydown is handled on the MudItem, which receives key events that bubble up
                    // from the focusable paper inside it. ItemFocused then filters for Enter.
                    __builder2.AddComponentParameter(7, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) =>  ItemFocused(e, model.LeftItem)));
                    __builder2.AddAttribute(8, "ChildContent",
                        (RenderFragment)((__builder3) =>
                        {
                            // The outlined MudPaper is the visible tile. Its inline style below
                            // carries the selection border on top of the imageSelectionOption
                            // class.
                            __builder3.OpenComponent<global::MudBlazor.MudPaper>(9);
                #pragma warning disable 8073, 3016, 2014
                            __builder3.AddComponentParameter(10, "Outlined", true);
                            __builder3.AddComponentParameter(11, "Class", "imageSelectionOption");
                            // The style string is rebuilt from the item's current selection at
                            // every render, so a toggle shows up as a changed border on the
                            // following render.
                            __builder3.AddComponentParameter(12, "Style", PaperStyle(model.LeftItem));
                            // tabindex 0 puts the paper in the normal tab order so it can take
                            // keyboard focus, which is what lets Enter reach the onkeydown handler
                            // of the enclosing item.
                            __builder3.AddComponentParameter(13, "tabindex", "0");
                            __builder3.AddAttribute(14, "ChildContent",
                                (RenderFragment)((__builder4) =>
                                {
                                    __builder4.OpenElement(15, "div");
                                    __builder4.AddAttribute(16, "class", "imageSelectionImageContainer");
                                    // The icon source is tried first. The file source is consulted
                                    // only if the icon source holds no value, and the error icon
                                    // is shown without any load attempt only if both are empty.
                                    if (model.LeftItem.IconSource().TryGetValue(out var iconSource))
                                    {
                                        // Each tile has its own failure flag, so a load error on
                                        // one tile's img switches only that tile to the error
                                        // icon.
                                        if (_leftImageLoadingFailed)
                                        {
                                            // The error placeholder is a wrapper div with the
                                            // error CSS class around a MudIcon built from inline
                                            // SVG path markup. The same markup appears in all four
                                            // error branches, so a change to it has to be repeated
                                            // in each.
                                            __builder4.OpenElement(17, "div");
                                            __builder4.AddAttribute(18, "class", "imageSelectionErrorImage");
                                            __builder4.OpenComponent<global::MudBlazor.MudIcon>(19);
                                            __builder4.AddComponentParameter(20, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>");
                                            __builder4.CloseComponent();
                                            __builder4.CloseElement();
                                        }
                                        else
                                        {
                                            // The img's alt text is the fixed word "image", not
                                            // the item's title. Its error and load handlers are
                                            // bound to the two named methods that act on the left
                                            // tile's flag.
                                            __builder4.OpenElement(21, "img");
                                            __builder4.AddAttribute(22, "src", iconSource);
                                            // A failed load calls HandleImageLoadingFailed, and on
                                            // the next render the error icon replaces this img.
                                            // Since the img is then no longer rendered, its onload
                                            // cannot fire to clear the flag, and nothing in this
                                            // class resets it while the error icon is shown.
                                            __builder4.AddAttribute(23, "onerror", EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, HandleImageLoadingFailed));
                                            // A successful load calls
                                            // ResetImageLoadingFailedState. The img is only
                                            // rendered while the flag is false, so this normally
                                            // leaves the flag unchanged.
                                            __builder4.AddAttribute(24, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, ResetImageLoadingFailedState));
                                            __builder4.AddAttribute(25, "class", "imageSelectionImage image-selection-prevent-drag");
                                            __builder4.AddAttribute(26, "alt", "image");
                                            __builder4.CloseElement();
                                        }
                                    }
                                    else
                                    {
                                        // A loaded file is handed to ImagePreview, which gets its
                                        // own CSS class for the failed state, so its load errors
                                        // do not touch _leftImageLoadingFailed.
                                        if (model.LeftItem.FileSource().TryGetValue(out var fileSource))
                                        {
                                            __builder4.OpenComponent<ImagePreview>(27);
                                            // The file source is passed as the
                                            // GetImageTaskToDisplay parameter. The same error and
                                            // image classes as the img branch are passed, so both
                                            // paths look alike on success and on failure.
                                            __builder4.AddComponentParameter(28, "GetImageTaskToDisplay", fileSource);
                                            __builder4.AddComponentParameter(29, "ImageLoadingFailedWrapperCssClass", "imageSelectionErrorImage");
                                            __builder4.AddComponentParameter(30, "CssClass", "imageSelectionImage");
                                            __builder4.CloseComponent();
                                        }
                                        else
                                        {
                                            // Neither source holds a value, so the error icon is
                                            // shown directly and no load is attempted.
                                            __builder4.OpenElement(31, "div");
                                            __builder4.AddAttribute(32, "class", "imageSelectionErrorImage");
                                            __builder4.OpenComponent<global::MudBlazor.MudIcon>(33);
                                            __builder4.AddComponentParameter(34, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>");
                                            __builder4.CloseComponent();
                                            __builder4.CloseElement();
                                        }
                                    }
                                    // Closes the imageSelectionImageContainer div. Every branch
                                    // above opens and closes its own elements, so this close
                                    // always matches that container.
                                    __builder4.CloseElement();
                                    // Adds a line break and indentation as literal text between
                                    // the image container and the caption block.
                                    __builder4.AddMarkupContent(35, "\r\n                ");
                                    __builder4.OpenElement(36, "div");
                                    // The caption sits inside a MudTooltip placed above it.
                                    // ChildContent is the visible caption text and TooltipContent
                                    // repeats the same title in the popup.
                                    __builder4.OpenComponent<global::MudBlazor.MudTooltip>(37);
                                    __builder4.AddComponentParameter(38, "Placement", global::MudBlazor.Placement.Top);
                                    __builder4.AddAttribute(39, "ChildContent",
                                        (RenderFragment)((__builder5) =>
                                        {
                                            __builder5.OpenElement(40, "div");
                                            __builder5.AddAttribute(41, "class", "imageSelectionImageText");
                                            __builder5.OpenComponent<global::MudBlazor.MudText>(42);
                                            __builder5.AddComponentParameter(43, "Typo", global::MudBlazor.Typo.body2);
                                            __builder5.AddAttribute(44, "ChildContent",
                                                (RenderFragment)((__builder6) =>
                                                {
                                                    // Title() is called again for the caption and for
                                                    // the tooltip at each render rather than cached.
                                                    __builder6.AddContent(45, model.LeftItem.Title());
                                                }
                                                ));
                                            __builder5.CloseComponent();
                                            __builder5.CloseElement();
                                        }
                                        ));
                                    __builder4.AddAttribute(46, "TooltipContent",
                                        (RenderFragment)((__builder5) =>
                                        {
                                            __builder5.OpenElement(47, "div");
                                            __builder5.AddAttribute(48, "class", "imageSelectionTooltipContent");
                                            __builder5.OpenComponent<global::MudBlazor.MudText>(49);
                                            __builder5.AddComponentParameter(50, "Typo", global::MudBlazor.Typo.body2);
                                            __builder5.AddAttribute(51, "ChildContent",
                                                (RenderFragment)((__builder6) =>
                                                {
                                                    __builder6.AddContent(52, model.LeftItem.Title());
                                                }
                                                ));
                                            __builder5.CloseComponent();
                                            __builder5.CloseElement();
                                        }
                                        ));
                                    __builder4.CloseComponent();
                                    __builder4.CloseElement();
                                }
                                ));
                            __builder3.CloseComponent();
                        }
                        ));
                    // The left tile is closed here. The right tile is emitted into the same grid
                    // content only when RightItem holds a value; otherwise the right half of the
                    // row stays empty.
                    __builder2.CloseComponent();
                    // rightItem is bound here once per render and captured by the click, keydown
                    // and style code below. The left tile's handlers, by contrast, read
                    // model.LeftItem again when they run.
                    if ((model.RightItem).TryGetValue(out var rightItem))
                    {
                        __builder2.OpenComponent<global::MudBlazor.MudItem>(53);
                        __builder2.AddComponentParameter(54, "xs", 6);
                        // Same click toggle as the left tile, but this MudItem sets no
                        // padding-right style.
                        __builder2.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClicked(rightItem)));
                        __builder2.AddComponentParameter(56, "onkeydown", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>(this, (KeyboardEventArgs e) =>  ItemFocused(e, rightItem)));
                        __builder2.AddAttribute(57, "ChildContent",
                            (RenderFragment)((__builder3) =>
                            {
                                __builder3.OpenComponent<global::MudBlazor.MudPaper>(58);
                        #pragma warning disable 8073, 3016, 2014
                                __builder3.AddComponentParameter(59, "Outlined", true);
                                __builder3.AddComponentParameter(60, "Class", "imageSelectionOption");
                                // Selection border for the right tile, computed exactly as for the
                                // left one.
                                __builder3.AddComponentParameter(61, "Style", PaperStyle(rightItem));
                                __builder3.AddComponentParameter(62, "tabindex", "0");
                                __builder3.AddAttribute(63, "ChildContent",
                                    (RenderFragment)((__builder4) =>
                                    {
                                        __builder4.OpenElement(64, "div");
                                        __builder4.AddAttribute(65, "class", "imageSelectionImageContainer");
                                        if (rightItem.IconSource().TryGetValue(out var iconSource))
                                        {
                                            // Uses _rightImageLoadingFailed, so a failure on the
                                            // left image never hides the right image and a failure
                                            // on the right never hides the left.
                                            if (_rightImageLoadingFailed)
                                            {
                                                __builder4.OpenElement(66, "div");
                                                __builder4.AddAttribute(67, "class", "imageSelectionErrorImage");
                                                __builder4.OpenComponent<global::MudBlazor.MudIcon>(68);
                                                __builder4.AddComponentParameter(69, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>");
                                                __builder4.CloseComponent();
                                                __builder4.CloseElement();
                                            }
                                            else
                                            {
                                                __builder4.OpenElement(70, "img");
                                                __builder4.AddAttribute(71, "src", iconSource);
                                                // The right tile sets its flag through an inline
                                                // lambda, because the named handlers touch only the
                                                // left flag. As on the left, once the flag is set it
                                                // hides this img, and onload can no longer fire to
                                                // clear it.
                                                __builder4.AddAttribute(72, "onerror", EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, () => { _rightImageLoadingFailed = true; }));
                                                // Clears the right flag when the right image loads.
                                                // It has no visible effect while the img is showing,
                                                // since the img is only rendered with the flag
                                                // false.
                                                __builder4.AddAttribute(73, "onload", EventCallback.Factory.Create<ProgressEventArgs>(this, () => { _rightImageLoadingFailed = false; }));
                                                __builder4.AddAttribute(74, "class", "imageSelectionImage image-selection-prevent-drag");
                                                __builder4.AddAttribute(75, "alt", "image");
                                                __builder4.CloseElement();
                                            }
                                        }
                                        else
                                        {
                                            // Same fallback as the left tile: the file source goes
                                            // to ImagePreview, and the error icon is shown if
                                            // there is no file source either.
                                            if (rightItem.FileSource().TryGetValue(out var fileSource))
                                            {
                                                __builder4.OpenComponent<ImagePreview>(76);
                                                __builder4.AddComponentParameter(77, "GetImageTaskToDisplay", fileSource);
                                                __builder4.AddComponentParameter(78, "ImageLoadingFailedWrapperCssClass", "imageSelectionErrorImage");
                                                __builder4.AddComponentParameter(79, "CssClass", "imageSelectionImage");
                                                __builder4.CloseComponent();
                                            }
                                            else
                                            {
                                                __builder4.OpenElement(80, "div");
                                                __builder4.AddAttribute(81, "class", "imageSelectionErrorImage");
                                                __builder4.OpenComponent<global::MudBlazor.MudIcon>(82);
                                                __builder4.AddComponentParameter(83, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4c-1.48 0-2.85.43-4.01 1.17l1.46 1.46C10.21 6.23 11.08 6 12 6c3.04 0 5.5 2.46 5.5 5.5v.5H19c1.66 0 3 1.34 3 3 0 1.13-.64 2.11-1.56 2.62l1.45 1.45C23.16 18.16 24 16.68 24 15c0-2.64-2.05-4.78-4.65-4.96zM3 5.27l2.75 2.74C2.56 8.15 0 10.77 0 14c0 3.31 2.69 6 6 6h11.73l2 2L21 20.73 4.27 4 3 5.27zM7.73 10l8 8H6c-2.21 0-4-1.79-4-4s1.79-4 4-4h1.73z\"/>");
                                                __builder4.CloseComponent();
                                                __builder4.CloseElement();
                                            }
                                        }
                                        // Closes the right tile's image container, matching the
                                        // div opened at the start of its content.
                                        __builder4.CloseElement();
                                        __builder4.AddMarkupContent(84, "\r\n                    ");
                                        __builder4.OpenElement(85, "div");
                                        __builder4.OpenComponent<global::MudBlazor.MudTooltip>(86);
                                        __builder4.AddComponentParameter(87, "Placement", global::MudBlazor.Placement.Top);
                                        __builder4.AddAttribute(88, "ChildContent",
                                            (RenderFragment)((__builder5) =>
                                            {
                                                __builder5.OpenElement(89, "div");
                                                __builder5.AddAttribute(90, "class", "imageSelectionImageText");
                                                __builder5.OpenComponent<global::MudBlazor.MudText>(91);
                                                __builder5.AddComponentParameter(92, "Typo", global::MudBlazor.Typo.body2);
                                                __builder5.AddAttribute(93, "ChildContent",
                                                    (RenderFragment)((__builder6) =>
                                                    {
                                                        // The right tile's caption uses the captured
                                                        // rightItem's title, and the tooltip below repeats
                                                        // it.
                                                        __builder6.AddContent(94, rightItem.Title());
                                                    }
                                                    ));
                                                __builder5.CloseComponent();
                                                __builder5.CloseElement();
                                            }
                                            ));
                                        __builder4.AddAttribute(95, "TooltipContent",
                                            (RenderFragment)((__builder5) =>
                                            {
                                                __builder5.OpenElement(96, "div");
                                                __builder5.AddAttribute(97, "class", "imageSelectionTooltipContent");
                                                __builder5.OpenComponent<global::MudBlazor.MudText>(98);
                                                __builder5.AddComponentParameter(99, "Typo", global::MudBlazor.Typo.body2);
                                                __builder5.AddAttribute(100, "ChildContent",
                                                    (RenderFragment)((__builder6) =>
                                                    {
                                                        __builder6.AddContent(101, rightItem.Title());
                                                    }
                                                    ));
                                                __builder5.CloseComponent();
                                                __builder5.CloseElement();
                                            }
                                            ));
                                        __builder4.CloseComponent();
                                        __builder4.CloseElement();
                                    }
                                    ));
                                __builder3.CloseComponent();
                            }
                            ));
                        __builder2.CloseComponent();
                    }
                }
                ));
            // Closes the MudGrid, so both tiles of the row sit inside this single grid.
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Builds the inline style for a tile's MudPaper with a pointer cursor, centered text and full
    /// height, followed by the selection-dependent part. For example, an unselected item yields
    /// "cursor: pointer; text-align: center; height: 100%; margin: 2px".
    /// </summary>
    private string PaperStyle(ImageItem item)
        => $"cursor: pointer; text-align: center; height: 100%; {BorderStyle(item)}";

    /// <summary>
    /// Returns only the part of the style that depends on the item's IsSelected value.
    /// </summary>
    private string BorderStyle(ImageItem item)
    {
        // Unselected tiles get a 2px margin and no extra border.
        if(!item.IsSelected())
            return "margin: 2px";

        // Selected tiles get a 2px solid border and a shadow forced with !important. The
        // zero-length transition makes the shadow appear at once, and the margin shrinks from 2px
        // to 1px.
        return "border: 2px solid #007fc1; box-shadow: 0 8px 16px 0 rgba(0,0,0,0.2) !important; transition: box-shadow 0ms; margin: 1px";
    }

    /// <summary>
    /// Mouse handler shared by both tiles. The item comes from the lambda that created the
    /// callback.
    /// </summary>
    private void ItemClicked(ImageItem item)
    {
        // The base class's ControlFocused is called before the selection changes, and ItemFocused
        // keeps the same order.
        ControlFocused();
        // Toggles the item, so clicking a selected tile deselects it and clicking an unselected
        // one selects it. Whether selecting one item changes the other is left to SetSelected.
        item.SetSelected(!item.IsSelected());
    }

    /// <summary>
    /// Keyboard counterpart of ItemClicked. Every key other than the one matched below is ignored.
    /// </summary>
    private void ItemFocused(KeyboardEventArgs e, ImageItem item)
    {
        // e.Code names the physical key, so "Enter" matches the main Enter key but not the numeric
        // keypad's, whose code is "NumpadEnter". Ctrl+Enter is excluded, but Shift or Alt with
        // Enter still toggles.
        if(!e.CtrlKey && e.Code == "Enter")
        {
            // Same two steps as ItemClicked, in the same order: first ControlFocused, then the
            // toggle.
            ControlFocused();
            item.SetSelected(!item.IsSelected());
        }
    }

    /// <summary>
    /// Handles whenever the image failed to load.
    /// </summary>
    private void HandleImageLoadingFailed()
    {
        // Setting the flag affects only the left tile. The right tile keeps its own flag.
        _leftImageLoadingFailed = true;
    }

    /// <summary>
    /// Resets the image loading failed state when an image has loaded.
    /// </summary>
    private void ResetImageLoadingFailedState()
    {
        // A successful load of the left tile's image clears the left tile's flag.
        _leftImageLoadingFailed = false;
    }

}
