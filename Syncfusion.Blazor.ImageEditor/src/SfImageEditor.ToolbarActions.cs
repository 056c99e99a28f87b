/*
 * Connects image editor interactions to the component's user-supplied callbacks and toolbar state.
 * Each event method checks whether the matching callback in Delegates has a handler and awaits it
 * with the event args. It then returns the same args object, so the caller can read any changes
 * the handler made. The quick-access toolbar method also drops hidden named items and registers
 * unnamed items in QuickAccessToolbar, keyed by a generated CSS class. Color picks are pushed to
 * the browser through InvokeMethod and mirrored in color fields, and a toolbar click toggles every
 * open color palette before re-rendering.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Core;
using Syncfusion.Blazor.ImageEditor.Internal;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.ImageEditor
{
    /// <summary>
    /// The ImageEditor component represents the image editing control that helps to crop, flip, rotate, and perform annotations inside the page.
    /// </summary>
    public partial class SfImageEditor : SfBaseComponent
    {
        /// <summary>
        /// Runs the QuickAccessToolbarOpening handler first so it can edit args.ToolbarItems, then
        /// normalises that list. Named items are removed when not Visible, and unnamed items get a
        /// generated CSS class and are copied once into QuickAccessToolbar. Returns the same args
        /// instance with the edited list.
        /// </summary>
        private async Task<QuickAccessToolbarEventArgs> TriggerQuickAccessToolbarOpening(QuickAccessToolbarEventArgs args)
        {
            // Numbers unnamed items from 1 within this call, and the number goes into the
            // generated class, so unnamed items of one shape get distinct classes.
            int count = 1;
            if (Delegates?.QuickAccessToolbarOpening.HasDelegate == true)
            {
                await Delegates.QuickAccessToolbarOpening.InvokeAsync(args);
            }
            if (args != null && args.ToolbarItems != null)
            {
                for (int i = 0; i < args.ToolbarItems.Count; i++)
                {
                    ImageEditorToolbarItemModel item = args.ToolbarItems[i];
                    // A non-null Name sends an item down the visibility branch; only items without
                    // a Name get a generated class.
                    if (item.Name != null)
                    {
                        if (!item.Visible)
                        {
                            // Removing shifts later items down one slot, so i steps back to read
                            // the same index again. For example, removing index 2 of 5 items means
                            // the old index 3 is checked next as index 2.
                            args.ToolbarItems.RemoveAt(i);
                            i--;
                        }
                    }
                    else
                    {
                        // Example: with Shape printing as X, count 1 and an existing class "mine",
                        // the result is "e-ie-qat e-ie-qt-X1 mine". With no class it is "e-ie-qat
                        // e-ie-qt-X1".
                        item.CssClass = (string.IsNullOrEmpty(item.CssClass) ?
                            "e-ie-qat e-ie-qt-" + args.Shape.ToString() + count.ToString() : "e-ie-qat e-ie-qt-" + args.Shape.ToString() + count.ToString() + " " + item.CssClass);
                        // The generated class is the identity key. An unnamed item whose class
                        // already appears in QuickAccessToolbar is not added again, so opening the
                        // toolbar again for the same shape adds no duplicate entry.
                        bool match = false;
                        if (QuickAccessToolbar != null)
                        {
                            foreach (ImageEditorToolbarItemModel model in QuickAccessToolbar)
                            {
                                if (model.CssClass == item.CssClass)
                                {
                                    match = true;
                                    break;
                                }
                            }
                            if (!match) {
                            // Adds a new model holding the item's display settings rather than the
                            // item itself. The explicit cast keeps a null HtmlAttributes as null.
                            QuickAccessToolbar.Add(new ImageEditorToolbarItemModel()
                            {
                                CssClass = item.CssClass,
                                Id = item.Id,
                                HtmlAttributes = (Dictionary<string, object>)item.HtmlAttributes,
                                Disabled = item.Disabled,
                                Type = item.Type,
                                Width = item.Width,
                                TooltipText = item.TooltipText,
                                Text = item.Text,
                                Align = item.Align,
                                PrefixIcon = item.PrefixIcon,
                                SuffixIcon = item.SuffixIcon,
                                ShowTextOn = item.ShowTextOn,
                                ShowAlwaysInPopup = item.ShowAlwaysInPopup,
                                Overflow = item.Overflow,
                                TabIndex = item.TabIndex,
                            });
                            }
                            // count advances only inside this branch, that is only when
                            // QuickAccessToolbar is non-null, and it advances for matched items as
                            // well as newly added ones.
                            count++;
                        }
                    }
                }
                // Re-renders so the updated QuickAccessToolbar shows; this is reached only when
                // args and its item list are non-null.
                StateHasChanged();
            }
            return args;
        }
        /// <summary>
        /// Dispatches on action: "OnRotate" raises Rotating with args, and "Rotated" raises Rotated
        /// with rotatedArgs. Any other action, or a missing handler, does nothing. args is returned
        /// either way, so edits a Rotating handler makes reach the caller, while rotatedArgs is not
        /// returned.
        /// </summary>
        private async Task<RotateEventArgs> RotateActions(string action, RotateEventArgs args, RotatedEventArgs rotatedArgs)
        {
            if (Delegates?.Rotating.HasDelegate == true && action == "OnRotate")
            {
                await Delegates.Rotating.InvokeAsync(args);
            }
            else if (Delegates?.Rotated.HasDelegate == true && action == "Rotated")
            {
                await Delegates.Rotated.InvokeAsync(rotatedArgs);
            }
            return args;
        }
        /// <summary>
        /// Same pattern for selection resizing: "OnSelectionResizeStart" and "OnSelectionResizeEnd"
        /// each go to their own handler with args. The same args object is returned so the caller
        /// sees the handler's edits.
        /// </summary>
        private async Task<SelectionChangeEventArgs> SelectionActionBegin(string action, SelectionChangeEventArgs args)
        {
            if (action == "OnSelectionResizeStart" && Delegates?.OnSelectionResizeStart.HasDelegate == true)
            {
                await Delegates.OnSelectionResizeStart.InvokeAsync(args);
            }
            else if (action == "OnSelectionResizeEnd" && Delegates?.OnSelectionResizeEnd.HasDelegate == true)
            {
                await Delegates.OnSelectionResizeEnd.InvokeAsync(args);
            }
            return args;
        }

        /// <summary>
        /// Maps each action string to one callback through an else-if chain, so at most one handler
        /// runs. "ShapeChanged" passes shapeChangedArgs and every other action passes args. args is
        /// what is returned, even for "ShapeChanged".
        /// </summary>
        private async Task<ShapeChangeEventArgs> ShapeIndicator(string action, ShapeChangeEventArgs args, ShapeChangedEventArgs shapeChangedArgs)
        {
            if (action == "OnShapeResizeStart" && Delegates?.OnShapeResizeStart.HasDelegate == true)
            {
                await Delegates.OnShapeResizeStart.InvokeAsync(args);
            }
            else if (action == "OnShapeResizeEnd" && Delegates?.OnShapeResizeEnd.HasDelegate == true)
            {
                await Delegates.OnShapeResizeEnd.InvokeAsync(args);
            }
            else if (action == "OnShapeDragStart" && Delegates?.OnShapeDragStart.HasDelegate == true)
            {
                await Delegates.OnShapeDragStart.InvokeAsync(args);
            }
            else if (action == "OnShapeDragEnd" && Delegates?.OnShapeDragEnd.HasDelegate == true)
            {
                await Delegates.OnShapeDragEnd.InvokeAsync(args);
            }
            else if (action == "ShapeChanged" && Delegates?.ShapeChanged.HasDelegate == true)
            {
                await Delegates.ShapeChanged.InvokeAsync(shapeChangedArgs);
            }
            else if (action == "OnShape" && Delegates?.ShapeChanging.HasDelegate == true)
            {
                await Delegates.ShapeChanging.InvokeAsync(args);
            }
            return args;

        }
        /// <summary>
        /// Converts the picked color to a hex string and sends it to the browser-side editor
        /// through the script function chosen by type. It then stores the value in the matching
        /// color field and toggles the matching dropdown button. A type not listed in the switch
        /// leaves everything unchanged.
        /// </summary>
        private async Task ColorIndicator(ColorPickerEventArgs args, string type)
        {
            double[] result;
            string CurrentValue;
            // Passes null when the picker gave no RGBA text; otherwise the RGBA string is turned
            // into the numeric array that RgbToHex reads.
            result = Utils.ConvertRgbToNumberArray(string.IsNullOrEmpty(args.CurrentValue.Rgba) ? null : args.CurrentValue.Rgba);
            CurrentValue = Utils.RgbToHex(result);
            // When the picker reports neither hex nor RGBA, the empty string is sent, whatever the
            // conversion above produced.
            if (string.IsNullOrEmpty(args.CurrentValue.Hex) && string.IsNullOrEmpty(args.CurrentValue.Rgba))
            {
                CurrentValue = "";
            }
            switch (type)
            {
                case "pen-stroke":
                    // Each call gives the script function the component's dataId and a selector
                    // for the toolbar element that shows the current color.
                    await InvokeMethod("sfBlazor.ImageEditor.updatePenStrokeColor", dataId, ".e-ie-toolbar-e-pen-color", CurrentValue);
                    strokeColorValue = CurrentValue;
                    penColorDropdownButton?.CustomDropdownButton?.Toggle();
                    break;
                case "font-color":
                    await InvokeMethod("sfBlazor.ImageEditor.updateFontColor", dataId, ".e-ie-toolbar-e-font-color", CurrentValue);
                    strokeColorValue = CurrentValue;
                    fontColorDropdownButton?.CustomDropdownButton?.Toggle();
                    break;
                case "stroke-color":
                    await InvokeMethod("sfBlazor.ImageEditor.updateStrokeColor", dataId, ".e-ie-toolbar-e-shape-color", CurrentValue);
                    strokeColorValue = CurrentValue;
                    strokeColorDropdownButton?.CustomDropdownButton?.Toggle();
                    break;
                case "line-stroke":
                    await InvokeMethod("sfBlazor.ImageEditor.updateStrokeColor", dataId, ".e-ie-toolbar-e-line-color", CurrentValue);
                    strokeColorValue = CurrentValue;
                    lineColorDropdownButton?.CustomDropdownButton?.Toggle();
                    break;
                case "text-stroke-color":
                    await InvokeMethod("sfBlazor.ImageEditor.updateTextStrokeColor", dataId, ".e-ie-toolbar-e-stroke-text-color", CurrentValue);
                    textStrokeColorValue = CurrentValue;
                    textStrokeColorDropdownButton?.CustomDropdownButton?.Toggle();
                    break;
                case "text-bg-color":
                    await InvokeMethod("sfBlazor.ImageEditor.updateTextBgColor", dataId, ".e-ie-toolbar-e-bg-color", CurrentValue);
                    textBgColorValue = CurrentValue;
                    textBgColorDropdownButton?.CustomDropdownButton?.Toggle();
                    break;

                case "fill-color":
                    // Fill color passes the imageEditor field in place of a toolbar selector.
                    await InvokeMethod("sfBlazor.ImageEditor.updateFillColor", dataId, imageEditor, CurrentValue);
                    fillColorValue = CurrentValue;
                    fillColorDropdownButton?.CustomDropdownButton?.Toggle();
                    break;
            }

        }
        /// <summary>
        /// Runs for a toolbar item. It raises ToolbarUpdating with Item set to text, then the open
        /// or save click callback for "open-plugin" or "save-plugin", then ToolbarUpdated. After
        /// that it toggles any open color palette and re-renders. It returns null on every path.
        /// </summary>
        private async Task<object> ToggleItemActions(string item, string text, int sliderCurrentValue)
        {
            // Delegates is checked for null here and at ToolbarUpdated, like
            // the open and save checks.
            if (Delegates?.ToolbarUpdating.HasDelegate == true)
            {
                ToolbarEventArgs args = new ToolbarEventArgs();
                args.Item = text;
                await Delegates.ToolbarUpdating.InvokeAsync(args);
                // A cancelled ToolbarUpdating returns before the open and save callbacks, the
                // palette toggles and the re-render.
                if (args.Cancel == true)
                {
                    toolbarItemsText = toolbarItemsText;
                    return null;
                }
            }
            if (item == "open-plugin" && Delegates?.ClickOpenButton.HasDelegate == true)
            {
                await Delegates.ClickOpenButton.InvokeAsync();
            }

            if (item == "save-plugin" && Delegates?.ClickSaveButton.HasDelegate == true)
            {
                await Delegates.ClickSaveButton.InvokeAsync();
            }
            if (Delegates?.ToolbarUpdated.HasDelegate == true)
            {
                ToolbarEventArgs args = new ToolbarEventArgs();
                args.Item = text;
                await Delegates.ToolbarUpdated.InvokeAsync(args);
                // Cancelling in ToolbarUpdated happens after any open or save callback has already
                // run, so it skips only the palette toggles and the re-render.
                if (args.Cancel == true)
                {
                    toolbarItemsText = toolbarItemsText;
                    return null;
                }
            }
            // Each color dropdown is toggled only when CurrentOpenedPalette is set, so dropdowns
            // without an open palette are left alone.
            if (penColorDropdownButton != null)
            {
                if (penColorDropdownButton.CustomDropdownButton != null)
                {
                    if (penColorDropdownButton.CurrentOpenedPalette != null)
                {
                    penColorDropdownButton.CustomDropdownButton.Toggle();
                }
                
                } 
            }
            if (fillColorDropdownButton != null)
            {
                if (fillColorDropdownButton.CustomDropdownButton != null)
                {
                    if (fillColorDropdownButton.CurrentOpenedPalette != null)
                {
                    fillColorDropdownButton.CustomDropdownButton.Toggle();
                }
                } 
            }
            if (strokeColorDropdownButton != null)
            {
                if (strokeColorDropdownButton.CustomDropdownButton != null)
                {
                    if (strokeColorDropdownButton.CurrentOpenedPalette != null)
                {
                    strokeColorDropdownButton.CustomDropdownButton.Toggle();
                }
                } 
            }
            if (lineColorDropdownButton != null)
            {
                if (lineColorDropdownButton.CustomDropdownButton != null)
                {
                    if (lineColorDropdownButton.CurrentOpenedPalette != null)
                {
                lineColorDropdownButton.CustomDropdownButton.Toggle();
                }
                    
                } 
            }
            if (fontColorDropdownButton != null)
            {
                if (fontColorDropdownButton.CustomDropdownButton != null)
                {
                    if (fontColorDropdownButton.CurrentOpenedPalette != null)
                {
                    fontColorDropdownButton.CustomDropdownButton.Toggle();
                }
                    
                } 
            }
            if (textStrokeColorDropdownButton != null)
            {
                if (textStrokeColorDropdownButton.CustomDropdownButton != null)
                {
                    if (textStrokeColorDropdownButton.CurrentOpenedPalette != null)
                {
                    textStrokeColorDropdownButton.CustomDropdownButton.Toggle();
                }
                    
                } 
            }
            if (textBgColorDropdownButton != null)
            {
                if (textBgColorDropdownButton.CustomDropdownButton != null)
                {
                    if (textBgColorDropdownButton.CurrentOpenedPalette != null)
                {
                    textBgColorDropdownButton.CustomDropdownButton.Toggle();
                }
                    
                }
            }
            // Re-renders after the palette toggles so the toolbar reflects the new dropdown state.
            StateHasChanged();
            return null;
        }
    }
}
