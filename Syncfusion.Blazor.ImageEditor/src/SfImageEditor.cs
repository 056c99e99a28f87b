using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CrossPlatformLibrary = Syncfusion.Blazor.ImageEditor.Internal;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using System.Globalization;
using Syncfusion.Blazor.SplitButtons;
using System.ComponentModel;
namespace Syncfusion.Blazor.ImageEditor
{
    /// <summary>
    /// The ImageEditor component is used to edit, modify the image and save them.
    /// </summary>
    /// <example>
    /// <para>Create Image editor component with the help of &lt;SfImageEditor&gt; tag helper.</para>
    /// <code>
    /// @rendermode InteractiveAuto
    /// <SfImageEditor ID="image-editor" Height="400px" Width="1200px" EnablePersistence="true"></SfImageEditor>
    /// </code>
    /// </example>

    /// <remarks>
    /// The package syncfusion.blazor.inputs has to be installed to use any of Inputs samples. Refer the installation procedure to use this component.
    /// </remarks>
    public partial class SfImageEditor : SfBaseComponent
    {
        /// <summary>
        /// Triggers while clicking the toolbar items.
        /// </summary>
        /// <param name="clientArgs">Passes the toolbar name.</param>
        /// <param name="isQAT">Passes the boolean to check if the clicking element belongs to quick access toolbar.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task OnToolbarItemClicked(CrossPlatformLibrary.ClientClickEventArgs clientArgs, bool isQAT)
        {
            // The text box arrives from the script side as a raw JSON value; it is re-read into
            // the typed settings model so handlers receive typed data instead of a JSON element.
            if (clientArgs != null && clientArgs.TextBox != null)
            {
                ImageEditorEditableTextSettings? text = JsonSerializer.Deserialize<ImageEditorEditableTextSettings>(clientArgs.TextBox!.ToString()!);
                clientArgs.TextBox = text;
            }
            if (clientArgs != null && clientArgs.Content != null)
            {
                // Content is converted the same way, from raw JSON into the toolbar item model.
                ImageEditorToolbarItemModel? content = JsonSerializer.Deserialize<ImageEditorToolbarItemModel>(clientArgs.Content!.ToString()!);
                clientArgs.Content = content;
            }
            // ClientArgs is dereferenced here without a null check, so this method expects the
            // script side to always send click arguments.
            var args = new ImageEditorClickEventArgs() { ItemName = clientArgs!.ItemName!, ClientArgs = clientArgs, IsQAT = isQAT};
            await ToolbarItemClicked.InvokeAsync(args);
        }

        /// <summary>
        /// Listens to the slider value changes and updates accordingly.
        /// </summary>
        /// <param name="value">Passes the slider value.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async void SliderChanged(int value = -1)
        {
            // -1 means no new value; the call still re-renders so the slider reflects the current
            // state.
            if (value != -1)
            {
                sliderValue = value;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Updates the slider component and its attributes based on the active tool. 
        /// </summary>
        /// <param name="item">passes the current item name.</param>
        /// <param name="text">passes the current tooltip text.</param>
        /// <param name="sliderCurrentValue">Defines the current value of the slider.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<object> SliderUIUpdate(string item, string text, int sliderCurrentValue)
        {
            sliderLabel = text;
            // Crop uses a signed straighten range of -45 to 45 degrees; every other tool uses 0 to
            // 100.
            sliderMin = item == "crop" ? -45 : 0;
            sliderMax = item == "crop" ? 45 : 100;
            // For crop the slider shows the straighten angle the caller passes in; for other tools
            // the current value is read from the script side for this editor instance.
            sliderValue = item == "crop" ? sliderCurrentValue : await base.InvokeMethod<int>("sfBlazor.ImageEditor.getSliderValue", false, new object[] { dataId, item })!;
            // Non-crop sliders run from 0 to 100, so a larger value read from the script side is
            // capped at 100 to stay inside the range set above.
            if (sliderValue > 100 && item != "crop")
                sliderValue = 100;
            sliderId = item;
            StateHasChanged();
            return null!;
        }

        /// <summary>
        /// Updates the drawn frame shape with the current frame values.
        /// </summary>
        /// <param name="frameValue">Defines the frame values that has to be initialized.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FrameUIUpdate(ImageFrameSettings frameValue)
        {
            // A null frame leaves every displayed frame value unchanged.
            if (frameValue != null)
            {
                // Update Frame size value
                frameSizeContent = frameValue.Size.ToString(new CultureInfo("en-US")) + "%";
                frameInsetContent = frameValue.Inset?.ToString(new CultureInfo("en-US")) + "%";
                frameOffsetContent = frameValue.Offset?.ToString(new CultureInfo("en-US")) + "%";
                //Update Border radius Value
                frameRadiusContent = frameValue.BorderRadius?.ToString(new CultureInfo("en-US")) + "%";
                // update Lines value
                frameAmountContent = frameValue.LineCount?.ToString(new CultureInfo("en-US")) ?? "0";
                frameColorValue = frameValue.Color;
                frameGradientValue = frameValue.GradientColor;
                // Any line style other than these three leaves the border label unchanged.
                switch (frameValue.FrameLineStyle.ToString())
                {
                    case "Solid":
                        frameBorderContent = Localizer?.GetText("ImageEditor_FrameBorderSolid") ?? "Solid";
                        break;
                    case "Dashed":
                        frameBorderContent = Localizer?.GetText("ImageEditor_FrameBorderDashed") ?? "Dashed";
                        break;
                    case "Dotted":
                        frameBorderContent = Localizer?.GetText("ImageEditor_FrameBorderDotted") ?? "Dotted";
                        break;
                }
            }
        }

        /// <summary>
        /// Listens to the dialog value changes and updates accordingly.
        /// </summary>
        /// <param name="type">passes the element which is currently focused</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UIUpdate(string type)
        {
            // Types not listed here are ignored.
            switch (type)
            {
                case "reset":
                    frameBorderContent = Localizer?.GetText("ImageEditor_FrameBorderSolid") ?? "Solid";
                    strokeColorValue = "#fff";
                    fillColorValue = "";
                    noShapeStrokeContent = Localizer?.GetText("ImageEditor_ShapeStrokeXSmallText") ?? "X-Small";
                    shapeStrokeContent = Localizer?.GetText("ImageEditor_ShapeStrokeXSmallText") ?? "X-Small";
                    penStrokeContent = Localizer?.GetText("ImageEditor_ShapeStrokeSmallText") ?? "Small";
                    arrowStartContent = Localizer?.GetText("ImageEditor_ArrowStartContent") ?? "None";
                    arrowEndContent = Localizer?.GetText("ImageEditor_ArrowEndContent") ?? "Arrow Solid";
                    fontFamilyContent = defaultFontFamily;
                    fontSizeContent = "3";
                    sliderValue = 1;
                    sliderLabel = Localizer?.GetText("ImageEditor_SliderLabel") ?? "Brightness";
                    cropSelectionContent = Localizer?.GetText("ImageEditor_CropCustomText") ?? "Custom";
                    cropSelectionIcon = "e-icons e-custom";
                    annotationIcon = "";
                    fontColorShowButton = lineColorShowButton = fillColorShowButton = strokeColorShowButton = false;
                    fontColorMode = lineColorMode = fillColorMode = strokeColorMode = ColorPickerMode.Palette;
                    break;
                case "save":
                    // In a MAUI Blazor app the save dialog is driven through UpdateSaveDialog
                    // instead.
                    if (!isMauiBlazorApp)
                    {
                        isSaveDialogVisible = true;
                        isCustomQuality = false;
                        StateHasChanged();
                    }
                    break;
                case "updateFrameValues":
                    frameSizeContent = "20%";
                    frameInsetContent = "20%";
                    // type always equals "updateFrameValues" inside this branch, so the offset
                    // here is always "20%".
                    frameOffsetContent = type == "frameInset" ? "60%" : "20%";
                    frameRadiusContent = "0%";
                    frameAmountContent = "1";
                    break;
                case "ok":
                    // "ok" saves the current crop selection as the value that "cancel" later
                    // restores.
                    previousCropSelectionContent = cropSelectionContent;
                    previousCropSelectionIcon = cropSelectionIcon;
                    break;
                case "cancel":
                    cropSelectionContent = previousCropSelectionContent;
                    cropSelectionIcon = previousCropSelectionIcon;
                    break;
            }

        }

        /// <summary>
        /// Updates the slider of the crop toolbar to straighten the selection.
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async void UpdateCropSelectionToolbar()
        {
            sliderLabel = Localizer?.GetText("ImageEditor_StraightenTooltip") ?? "Straighten";
            sliderMax = 45;
            sliderMin = -45;
            // Unlike SliderUIUpdate there is no StateHasChanged call here, so the new slider state
            // appears on the next render.
            sliderValue = await base.InvokeMethod<int>("sfBlazor.ImageEditor.getSliderValue", false, new object[] { dataId, "crop" })!;
            sliderId = "crop";
        }


        /// <summary>
        /// Listens to export value changes and updates accordingly in MAUI.
        /// </summary>
        /// <param name="visible">Defines whether the save dialog is visible.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateSaveDialog(bool visible)
        {
            if(visible)
            {
                isSaveDialogVisible = true;
            }
            else
            {
                isSaveDialogVisible = false;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Listens to file open validation.
        /// </summary>
        /// <param name="isConfirmDialog">Defines whether the confirm dialog or the unsupported file dialog is shown.</param>
        /// <param name="fileTypeError">Defines whether the file type is invalid.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateDialog(bool isConfirmDialog, bool fileTypeError = false)
        {
            // Only the matching dialog is shown; the other keeps its current visibility.
            if(isConfirmDialog)
            {
                isDialogVisible = true;
            }
            else
            {
                isUnSupportedDialogVisible = true;
            }
            // The file type error flag is overwritten on every call and defaults to false.
            isFileTypeError = fileTypeError;
            StateHasChanged();
        }

        /// <summary>
        /// Updates the drawn annotation with the current color.
        /// </summary>
        /// <param name="strokeColor">passes the stroke color of the selected annotation</param>
        /// <param name="fillColor">passes the fill color of the selected annotation</param>
        /// <param name="strokeContent">passes the stroke width of the selected annotation</param>
        /// <param name="type">passes the drawing tool type</param>
        /// <param name="startContent">passes the arrow start content value</param>
        /// <param name="endContent">passes the arrow end content value</param>
        /// <param name="sliderVal">passes the redact opacity value</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateColorValue(string strokeColor, string fillColor, string strokeContent, string type, string startContent, string endContent, string radius, int sliderVal, bool disableToolbar, ImageEditorUploadSettings setting = null)
        {
            // When upload settings are passed, the extension list and the display sizes are
            // refreshed; a size of zero leaves the previously formatted text in place.
            if(setting != null)
            {
                UploadSettings = setting;
                allowedExtensions = setting.AllowedExtensions;
                fileTypes = GetExtensionString();
                if(setting.MinFileSize != 0D)
                {
                    minFileSize = FormatSizeUnits(setting.MinFileSize);
                }
                if(setting.MaxFileSize != 0D)
                {
                    maxFileSize = FormatSizeUnits(setting.MaxFileSize);
                }
            }
            // While the toolbars are disabled, an overlay class is applied and the method returns
            // before any annotation state is updated.
            if (disableToolbar)
            {
                topToolbarClass = "e-overlay e-image-editor-toolbar";
                bottomToolbarClass = "e-overlay";
                StateHasChanged();
                return;
            }
            topToolbarClass = "e-image-editor-toolbar";
            bottomToolbarClass = "";
            strokeColorValue = strokeColor;
            fillColorValue = fillColor;
            if(type == "text")
            {
                textBgColorValue = fillColor;
            }
            // A slider value other than -1 means a redact tool is active, whose opacity slider
            // runs from 10 to 100.
            if (sliderVal != -1)
            {
                sliderValue = sliderVal;
                sliderMin = 10;
                sliderMax = 100;
                sliderId = "redact";
            }
            if(strokeContent != null)
            {
                // Stroke labels are kept apart by tool: pen, bordered rectangle or ellipse, and
                // every other shape.
                if (type == "pen")
                {
                    penStrokeContent = GetStrokeContent(strokeContent);
                }
                else if(type == "rectangle" || type == "ellipse")
                {
                    noShapeStrokeContent = GetStrokeContent(strokeContent);
                }
                else
                {
                    shapeStrokeContent = GetStrokeContent(strokeContent);
                }
            }
            if(type == "rectangle")
            {
                rectRadiusContent = radius ?? string.Empty;
            }
            switch (type)
            {
                case "pen":
                    annotationIcon = "e-icons e-free-pen";
                    break;
                case "line":
                    annotationIcon = "e-icons e-line";
                    break;
                case "rectangle":
                    annotationIcon = "e-icons e-rectangle";
                    break;
                case "ellipse":
                    annotationIcon = "e-icons e-circle";
                    break;
                case "arrow":
                    annotationIcon = "e-icons e-arrow-right-up";
                    arrowStartContent = GetArrowContent(startContent ?? "None");
                    arrowEndContent = GetArrowContent(endContent ?? "Arrow Solid");
                    break;
                case "path":
                    annotationIcon = "e-icons e-critical-path";
                    break;
                case "text":
                    // For text, the start and end content carry the font family and font size, not
                    // arrow ends.
                    fontFamilyContent = startContent;
                    fontSizeContent = endContent;
                    annotationIcon = "e-icons e-add-text";
                    break;
                case "image":
                    annotationIcon = "e-icons e-image";
                    break;
            }
        }

        /// <summary>
        /// Triggers before zooming, to provide render parameters.
        /// </summary>
        /// <param name="action">Passes the toolbar action.</param>
        /// <param name="args">Passes the zoom event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<ZoomEventArgs> ZoomEventAsync(string action, ZoomEventArgs args, ZoomedEventArgs zoomedArgs)
        {
            if (action == "zoom")
            {
                // zoom and zoomChanged are notifications after the fact; nothing is copied back
                // from them.
                if(this.Zoomed.HasDelegate && zoomedArgs != null)
                {
                    var zoomedArg = new CrossPlatformLibrary.ZoomedEventArgs() { ZoomFactor = zoomedArgs.ZoomFactor, ZoomPoint = zoomedArgs.ZoomPoint };
                    await Zoomed.InvokeAsync(zoomedArg);
                }
            }
            else if (action == "zoomChanged")
            {
                if (this.ZoomChanged.HasDelegate && zoomedArgs != null)
                {
                    var zoomedArg = new CrossPlatformLibrary.ZoomedEventArgs() { ZoomFactor = zoomedArgs.ZoomFactor, ZoomPoint = zoomedArgs.ZoomPoint };
                    await ZoomChanged.InvokeAsync(zoomedArg);
                }
            }
            else
            {
                if (Zooming.HasDelegate && args != null)
                {
                    // The internal event arguments are built as separate objects, so a handler
                    // edits only those; the edited values are copied back below.
                    var zoomArgs = new CrossPlatformLibrary.ZoomEventArgs() { Action = action, OldValue = new CrossPlatformLibrary.ZoomOldValueSettings() { ZoomFactor = args.OldValue.ZoomFactor, ZoomPoint = args.OldValue.ZoomPoint }, Value = new CrossPlatformLibrary.ZoomValueSettings() { ZoomFactor = args.Value.ZoomFactor, ZoomPoint = args.Value.ZoomPoint } };
                    await Zooming.InvokeAsync(zoomArgs);
                    var jsonOptions = new JsonSerializerOptions
                    {
                        WriteIndented = Utility.isWriteIndented
                    };
                    // Values are moved across by a JSON round trip because the internal and public
                    // settings types are distinct classes with matching property names.
                    ImageEditorZoomOldValueSettings oldValue = JsonSerializer.Deserialize<ImageEditorZoomOldValueSettings>(
                    JsonSerializer.Serialize(zoomArgs.OldValue,jsonOptions), jsonOptions);
                    ImageEditorZoomValueSettings newvalue = JsonSerializer.Deserialize<ImageEditorZoomValueSettings>(
                        JsonSerializer.Serialize(zoomArgs.Value,jsonOptions), jsonOptions);
                    // The edited old and new zoom values replace the originals, and args is
                    // returned so the script side can apply what the handler changed.
                    args.OldValue = oldValue!;
                    args.Value = newvalue!;
                }
            }
                // args is returned even when no handler ran or the action was not "zooming", so
                // the script side always receives an object back.
                return args!;
        }

        /// <summary>
        /// Triggers before clicking the toolbar items, to provide render parameters.
        /// </summary>
        /// <param name="action">Passes the toolbar action.</param>
        /// <param name="args">Passes the click event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<ImageEditorClickEventArgs> ClickEventAsync(string action, ImageEditorClickEventArgs args)
        {
            // Clicking runs before the clicked notification and can rewrite the content, which is
            // why args.ClientArgs.Content is replaced with the handler's version below.
            if (Clicking.HasDelegate)
            {
                var clientArgs = new CrossPlatformLibrary.ClientClickEventArgs() { ItemName = args.ClientArgs!.ItemName, IsQAT = args.IsQAT };
                if (args.ClientArgs.Content != null)
                {
                    clientArgs.Content = new Dictionary<string, object>();
                    foreach (var kvp in args.ClientArgs.Content!)
                    {
                        // The "items" entry holds toolbar item models; each is reshaped into a
                        // menu item, with Text kept, TooltipText placed in IconCss and ItemName
                        // placed in Url, and the handler sees that shape.
                        if (kvp.Key == "items")
                        {
                            // A null "items" value is skipped and never copied into the handler's
                            // dictionary.
                            if (args!.ClientArgs!.Content[kvp.Key]! != null)
                            {
                                var itemArgs = new List<CrossPlatformLibrary.MenuItemModel>() { };
                                var menu = (List<ImageEditorToolbarItemModel>)(args!.ClientArgs!.Content[kvp.Key]!);
                                for (var i = 0; i < menu.Count; i++)
                                {
                                    var itemModel = new CrossPlatformLibrary.MenuItemModel();
                                    itemModel.Text = menu[i].Text!;
                                    itemModel.IconCss = menu[i].TooltipText!;
                                    itemModel.Id = menu[i].Id!;
                                    itemModel.Url = menu[i].ItemName!;
                                    itemArgs.Add(itemModel);
                                }
                                clientArgs.Content[kvp.Key] = itemArgs;
                            }
                        }
                        else
                        {
                            clientArgs.Content[kvp.Key] = args.ClientArgs.Content[kvp.Key];
                        }
                    }
                }
                if (args.ClientArgs.TextBox != null)
                {
                    clientArgs.TextBox = args.ClientArgs.TextBox;
                }
                var cross = new CrossPlatformLibrary.ImageEditorClickEventArgs() { ClientArgs = clientArgs };
                await Clicking.InvokeAsync(cross);
                // The original content is emptied and then refilled from the handler's dictionary,
                // so keys the handler removed disappear too. When the script side sent no content,
                // there is nothing to clear or refill.
                args.ClientArgs.Content?.Clear();
                // The text box is taken back from the handler's copy so its edits reach the script
                // side.
                args.ClientArgs.TextBox = clientArgs.TextBox;
                if (cross.ClientArgs.Content != null && args.ClientArgs.Content != null)
                {
                    foreach (var kvp in cross.ClientArgs.Content)
                    {
                        args.ClientArgs.Content[kvp.Key] = kvp.Value;
                    }
                }
                StateHasChanged();
            }
            if (action == "clicked")
            {
                if (this.Clicked.HasDelegate)
                {
                    // The clicked notification builds a fresh copy of the arguments as they stand
                    // after any Clicking handler, and nothing flows back from it.
                    var clientArgs = new CrossPlatformLibrary.ClientClickEventArgs() { ItemName = args.ClientArgs!.ItemName, IsQAT = args.IsQAT };
                    if (args.ClientArgs.Content != null)
                    {
                        // This loop writes into clientArgs.Content without creating it first,
                        // unlike the Clicking branch; it relies on the constructor of the internal
                        // type providing a dictionary.
                        foreach (var kvp in args.ClientArgs.Content!)
                        {
                            if (kvp.Key == "items")
                            {
                                var itemArgs = new List<CrossPlatformLibrary.MenuItemModel>() { };
                                var menu = (List<ImageEditorToolbarItemModel>)(args!.ClientArgs!.Content[kvp.Key]!);
                                for (var i = 0; i < menu.Count; i++)
                                {
                                    var itemModel = new CrossPlatformLibrary.MenuItemModel();
                                    itemModel.Text = menu[i].Text!;
                                    itemModel.IconCss = menu[i].TooltipText!;
                                    itemModel.Id = menu[i].Id!;
                                    itemModel.Url = menu[i].ItemName!;

                                    itemArgs.Add(itemModel);
                                }
                                clientArgs.Content[kvp.Key] = itemArgs;
                            }
                            else
                            {
                                clientArgs.Content[kvp.Key] = args.ClientArgs.Content[kvp.Key];
                            }
                        }
                    }
                    if (args.ClientArgs.TextBox != null)
                    {
                        clientArgs.TextBox = args.ClientArgs.TextBox;
                    }
                    var cross = new CrossPlatformLibrary.ImageEditorClickEventArgs() { ClientArgs = clientArgs };
                    await Clicked.InvokeAsync(cross);
                    StateHasChanged();
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before rotating and after.
        /// </summary>
        /// <param name="action">Passes the toolbar action. Action contains rotate and rotated.</param>
        /// <param name="args">Passes the rotate event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<RotateEventArgs> RotateEventAsync(string action, RotateEventArgs args, RotatedEventArgs rotatedArgs)
        {
            if (action == "rotate")
            {
                if (Rotating.HasDelegate)
                {
                    // Only the degree is offered to the Rotating handler, and the possibly changed
                    // value is copied back into args.Value for the script side.
                    var cross = new CrossPlatformLibrary.RotateEventArgs() { IsPreventable = args.IsPreventable, Value = new CrossPlatformLibrary.RotateValueSettings() { Degree = args.Value.Degree } };
                    await Rotating.InvokeAsync(cross);
                    var jsonOptions = new JsonSerializerOptions
                    {
                        WriteIndented = Utility.isWriteIndented
                    };
                    ImageEditorRotateValueSettings value = JsonSerializer.Deserialize<ImageEditorRotateValueSettings>(
                        JsonSerializer.Serialize(cross.Value, jsonOptions), jsonOptions);
                    args.Value = value!;
                }
            }
            else
            {
                // Any action other than "rotate" is treated as the rotated notification.
                if (Rotated.HasDelegate && rotatedArgs != null)
                {
                    var cross = new CrossPlatformLibrary.RotatedEventArgs() { Degree = rotatedArgs.Degree };
                    await Rotated.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before flipping and after.
        /// </summary>
        /// <param name="action">Passes the toolbar action.</param>
        /// <param name="args">Passes the flip event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<FlipEventArgs> FlipEventAsync(string action, FlipEventArgs args, FlippedEventArgs flippedArgs)
        {
            if (action == "flip")
            {
                if (Flipping.HasDelegate)
                {
                    // Direction is converted between the public and internal enum types in both
                    // directions.
                    var cross = new CrossPlatformLibrary.FlipEventArgs() { IsPreventable = args.IsPreventable, Value = new CrossPlatformLibrary.FlipValueSettings() { Direction = EnumConversion.ConvertEnum<ImageEditorDirection> (args.Value.Direction) } };
                    await Flipping.InvokeAsync(cross);
                    var jsonOptions = new JsonSerializerOptions
                    {
                        WriteIndented = Utility.isWriteIndented
                    };
                    ImageEditorFlipValueSettings value = JsonSerializer.Deserialize<ImageEditorFlipValueSettings>(
                        JsonSerializer.Serialize(cross.Value, jsonOptions), jsonOptions);
                    args.Value = value!;
                }
            }
            else
            {
                if (Flipped.HasDelegate && flippedArgs != null)
                {
                    var cross = new CrossPlatformLibrary.FlippedEventArgs() { Direction = EnumConversion.ConvertEnum<ImageEditorDirection>(flippedArgs.Direction) };
                    await Flipped.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before panning.
        /// </summary>
        /// <param name="action">Passes the action.</param>
        /// <param name="args">Passes the pan event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<PanEventArgs> PanEventAsync(string action, PanEventArgs args)
        {
            // Panning is invoked without a HasDelegate check; when no handler is bound the offsets
            // are still round-tripped unchanged.
            var cross = new CrossPlatformLibrary.PanEventArgs() { IsPreventable = args.IsPreventable, OldValue = new CrossPlatformLibrary.PanValueSettings() { Offset = args.OldValue.Offset }, Value = new CrossPlatformLibrary.PanValueSettings() { Offset = args.Value.Offset } };
            await Panning.InvokeAsync(cross);
            var jsonOptions = new JsonSerializerOptions
            {
                WriteIndented = Utility.isWriteIndented
            };
            // The pan offsets are read back into the zoom settings types; this only works if those
            // types expose a property that matches Offset by JSON name.
            ImageEditorZoomOldValueSettings oldValue = JsonSerializer.Deserialize<ImageEditorZoomOldValueSettings>(
                JsonSerializer.Serialize(cross.OldValue, jsonOptions), jsonOptions);
            ImageEditorZoomValueSettings newValue = JsonSerializer.Deserialize<ImageEditorZoomValueSettings>(
                JsonSerializer.Serialize(cross.Value, jsonOptions), jsonOptions);
            args.OldValue = oldValue!;
            args.Value = newValue!;
            return args!;
        }

        /// <summary>
        /// Triggers before cropping and after.
        /// </summary>
        /// <param name="action">Passes the toolbar action. Action contains crop and cropped.</param>
        /// <param name="args">Passes the crop event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<CropEventArgs> CropEventAsync(string action, CropEventArgs args, CroppedEventArgs croppedArgs)
        {
            if (action == "crop")
            {
                if (Cropping.HasDelegate)
                {
                    // The crop rectangle and straighten degree go to the Cropping handler, and the
                    // possibly changed values are copied back before the script side crops.
                    var cross = new CrossPlatformLibrary.CropEventArgs() { IsPreventable = args.IsPreventable, Value = new CrossPlatformLibrary.CropValueSettings() { X = args.Value.X, Y = args.Value.Y, Height = args.Value.Height, Width = args.Value.Width, Degree = args.Value.Degree } };
                    await Cropping.InvokeAsync(cross);
                    var jsonOptions = new JsonSerializerOptions
                    {
                        WriteIndented = Utility.isWriteIndented
                    };
                    ImageEditorCropValueSettings value = JsonSerializer.Deserialize<ImageEditorCropValueSettings>(
                        JsonSerializer.Serialize(cross.Value, jsonOptions), jsonOptions);
                    args.Value = value!;
                }
            }
            else
            {
                if (Cropped.HasDelegate)
                {
                    // croppedArgs is dereferenced here, so it must be present whenever the action
                    // is not "crop".
                    var cross = new CrossPlatformLibrary.CroppedEventArgs() { IsPreventable = croppedArgs!.IsPreventable, OldImage = croppedArgs.OldImage, Image = croppedArgs.Image };
                    await Cropped.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before shape change and after.
        /// </summary>
        /// <param name="action">Passes the toolbar action. Action contains shapechange and shapechanged.</param>
        /// <param name="args">Passes the shapechange event argument.</param>
        /// <param name="shapeChangedArgs">Passes the shapechanged event argument.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<ShapeChangeEventArgs> ShapeEventAsync(string action, ShapeChangeEventArgs args, ShapeChangedEventArgs shapeChangedArgs)
        {
            // Color settings are rebuilt as internal types before anything is raised, and they
            // replace args.Value.ColorSettings, so the shape settings built below carry
            // internal-typed colors.
            if (args != null && args.Value!=null &&args.Value.ColorSettings != null)
            {
                var colorPickerSettings = new List<CrossPlatformLibrary.SaveColorPickerArgs>();
                if (args.Value.ColorSettings.Value != null)
                {
                    for (var i = 0; i < args.Value.ColorSettings.Value.Count; i++)
                    {
                        var savedColors = new CrossPlatformLibrary.SaveColorPickerArgs();
                        savedColors.IsGradient = args.Value.ColorSettings.Value[i].IsGradient;
                        savedColors.ModeSwitcher = args.Value.ColorSettings.Value[i].ModeSwitcher;
                        // A gradient side that is null stays unset. A gradient that is present
                        // must carry ColorStop, because it is dereferenced without a check.
                        if (args.Value.ColorSettings.Value[i].Horizontal != null)
                            savedColors.Horizontal = new CrossPlatformLibrary.GradientProperties()
                            {
                                AngleDirection = args.Value.ColorSettings.Value[i].Horizontal!.AngleDirection,
                                Angle = args.Value.ColorSettings.Value[i].Horizontal!.Angle,
                                X1 = args.Value.ColorSettings.Value[i].Horizontal!.X1,
                                X2 = args.Value.ColorSettings.Value[i].Horizontal!.X2,
                                Y1 = args.Value.ColorSettings.Value[i].Horizontal!.Y1,
                                Y2 = args.Value.ColorSettings.Value[i].Horizontal!.Y2,
                                Type = args.Value.ColorSettings.Value[i].Horizontal!.Type,
                                ColorStop = args.Value.ColorSettings.Value[i].Horizontal!.ColorStop!.Select(item => (CrossPlatformLibrary.ColorStop)item).ToArray()
                            };
                        if (args.Value.ColorSettings.Value[i].Vertical != null)
                            savedColors.Vertical = new CrossPlatformLibrary.GradientProperties()
                            {
                                AngleDirection = args.Value.ColorSettings.Value[i].Vertical!.AngleDirection,
                                Angle = args.Value.ColorSettings.Value[i].Vertical!.Angle,
                                X1 = args.Value.ColorSettings.Value[i].Vertical!.X1,
                                X2 = args.Value.ColorSettings.Value[i].Vertical!.X2,
                                Y1 = args.Value.ColorSettings.Value[i].Vertical!.Y1,
                                Y2 = args.Value.ColorSettings.Value[i].Vertical!.Y2,
                                Type = args.Value.ColorSettings.Value[i].Vertical!.Type,
                                ColorStop = args.Value.ColorSettings.Value[i].Vertical!.ColorStop!.Select(item => (CrossPlatformLibrary.ColorStop)item).ToArray()
                            };
                        colorPickerSettings.Add(savedColors);
                    }
                }
                var colorSettings = new CrossPlatformLibrary.ColorPickerArgs() { FillColor = args.Value.ColorSettings.FillColor, StrokeColor = args.Value.ColorSettings.StrokeColor, RectColor = args.Value.ColorSettings.RectColor };
                args.Value.ColorSettings = colorSettings;
                args.Value.ColorSettings.Value = colorPickerSettings;
            }
            // For "shapechange" the settings come from args; for any other action they come from
            // shapeChangedArgs, which must then be non-null.
            var shape = action == "shapechange" ? new CrossPlatformLibrary.ShapeChangeSettings() { ShapeType = EnumConversion.ConvertEnum<ImageEditorDrawingShape>(args!.Value!.ShapeType), StrokeWidth = args.Value.StrokeWidth, ColorSettings = args.Value.ColorSettings, Opacity = args.Value.Opacity } : new CrossPlatformLibrary.ShapeChangeSettings() { ShapeType = EnumConversion.ConvertEnum<ImageEditorDrawingShape>(shapeChangedArgs!.ShapeType!), StrokeWidth = shapeChangedArgs.StrokeWidth!, ColorSettings = shapeChangedArgs.ColorSettings, Opacity = shapeChangedArgs.Opacity };
            object cross = action == "shapechange" ? new CrossPlatformLibrary.ShapeChangeEventArgs() { IsPreventable = args!.IsPreventable, Value = shape } : new CrossPlatformLibrary.ShapeChangedEventArgs() { ShapeType = EnumConversion.ConvertEnum<ImageEditorDrawingShape>(shapeChangedArgs!.ShapeType!), StrokeWidth = shapeChangedArgs.StrokeWidth, ColorSettings = shapeChangedArgs.ColorSettings, Opacity = shapeChangedArgs.Opacity };
            // ShapeChanging and Changed are invoked without HasDelegate checks; with no handler
            // bound, InvokeAsync completes without effect.
            if (action == "shapechange")
                await ShapeChanging.InvokeAsync(cross as CrossPlatformLibrary.ShapeChangeEventArgs);
            else
                await Changed.InvokeAsync(cross as CrossPlatformLibrary.ShapeChangedEventArgs);
            var jsonOptions = new JsonSerializerOptions
            {
                WriteIndented = Utility.isWriteIndented
            };
            // The shape settings, possibly edited by a ShapeChanging handler, are copied back into
            // args.Value. For the changed action this still runs and overwrites args.Value with
            // settings taken from shapeChangedArgs.
            ImageEditorShapeChangeValueSettings shapeChangeValue = JsonSerializer.Deserialize<ImageEditorShapeChangeValueSettings>(
                JsonSerializer.Serialize(shape, jsonOptions), jsonOptions);
            // args is dereferenced unconditionally, so the script side must send it even for the
            // changed action.
            args!.Value = shapeChangeValue;
            return args!;
        }

        /// <summary>
        /// Triggers when drawing a shape.
        /// </summary>
        /// <param name="action">Passes the shape drawing action. Action contains shapeSelect, shapeSelected, shapedeselect and shapedeselected.</param>
        /// <param name="args">Passes the selection event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<SelectionChangeEventArgs> SelectionEventAsync(string action, SelectionChangeEventArgs args)
        {
            if (action == "shapeselect")
            {
                if (Selecting.HasDelegate)
                {
                    // The selection handler receives a copy, and the whole args is then replaced
                    // by its JSON round trip, so every field the handler changes flows back.
                    var cross = new CrossPlatformLibrary.SelectionChangeEventArgs() { IsAction = args.IsAction, IsPreventable = args.IsPreventable, Type = args?.Type };
                    await Selecting.InvokeAsync(cross);
                    var jsonOptions = new JsonSerializerOptions
                    {
                        WriteIndented = Utility.isWriteIndented
                    };
                    ImageEditorSelectionChangeEventArgs value = JsonSerializer.Deserialize<ImageEditorSelectionChangeEventArgs>(
                        JsonSerializer.Serialize(cross, jsonOptions), jsonOptions);
                    args = value!;
                }
            }
            else if(action == "shapedeselect")
            {
                if (Deselecting.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.SelectionChangeEventArgs() { IsAction = args!.IsAction, IsPreventable = args.IsPreventable, Type = args?.Type };
                    await Deselecting.InvokeAsync(cross);
                    var jsonOptions = new JsonSerializerOptions
                    {
                        WriteIndented = Utility.isWriteIndented
                    };
                    ImageEditorSelectionChangeEventArgs value = JsonSerializer.Deserialize<ImageEditorSelectionChangeEventArgs>(
                        JsonSerializer.Serialize(cross, jsonOptions), jsonOptions);
                    args = value!;
                }
            }
            else if(action == "shapeselected")
            {
                if (Selected.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.SelectionChangeEventArgs() { Type = args!.Type };
                    await Selected.InvokeAsync(cross);
                }
            }
            else
            {
                // Any action not matched above, including "shapedeselected", raises Deselected.
                if (Deselected.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.SelectionChangeEventArgs() { Type = args!.Type };
                    await Deselected.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before adding or removing the commands from the quick access toolbar.
        /// </summary>
        /// <param name="args">Passes the quick access toolbar event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<QuickAccessToolbarEventArgs> QuickAccessToolbarEventAsync(QuickAccessToolbarEventArgs args)
        {
            if (QuickAccessToolbarChanging.HasDelegate)
            {
                var newList = new List<CrossPlatformLibrary.ImageEditorToolbarItemModel>();
                // Each quick access toolbar item and its child Types list is copied field by field
                // into the internal model. A null Types list becomes an empty list rather than
                // null.
                for (var i = 0; i < args.AddToQuickAccessToolbar.Count; i++)
                {
                    var itemModel = new CrossPlatformLibrary.ImageEditorToolbarItemModel();
                    itemModel.BackIcon = args.AddToQuickAccessToolbar[i].BackIcon!;
                    itemModel.CssClass = args.AddToQuickAccessToolbar[i].CssClass!;
                    itemModel.DeleteButtonClass = args.AddToQuickAccessToolbar[i].DeleteButtonClass!;
                    itemModel.Disabled = args.AddToQuickAccessToolbar[i].Disabled;
                    itemModel.Id = args.AddToQuickAccessToolbar[i].Id!;
                    itemModel.ItemName = args.AddToQuickAccessToolbar[i].ItemName!;
                    itemModel.PrefixIcon = args.AddToQuickAccessToolbar[i].PrefixIcon!;
                    itemModel.Text = args.AddToQuickAccessToolbar[i].Text!;
                    itemModel.TooltipText = args.AddToQuickAccessToolbar[i].TooltipText!;
                    itemModel.Type = args.AddToQuickAccessToolbar[i].Type!;
                    itemModel.Separator = args.AddToQuickAccessToolbar[i].Separator;
                    itemModel.SplitButton = args.AddToQuickAccessToolbar[i].SplitButton;
                    itemModel.ColorPickerSettings = args.AddToQuickAccessToolbar[i].ColorPickerSettings!;
                    var childList = new List<CrossPlatformLibrary.ImageEditorToolbarItemModel>();
                    if (args.AddToQuickAccessToolbar[i].Types != null)
                    {
                        for (var j = 0; j < args.AddToQuickAccessToolbar[i].Types!.Count; j++)
                        {
                            var itemModel1 = new CrossPlatformLibrary.ImageEditorToolbarItemModel();
                            itemModel1.BackIcon = args.AddToQuickAccessToolbar[i].Types![j].BackIcon!;
                            itemModel1.CssClass = args.AddToQuickAccessToolbar[i].Types![j].CssClass!;
                            itemModel1.DeleteButtonClass = args.AddToQuickAccessToolbar[i].Types![j].DeleteButtonClass!;
                            itemModel1.Disabled = args.AddToQuickAccessToolbar[i].Types![j].Disabled;
                            itemModel1.Id = args.AddToQuickAccessToolbar[i].Types![j].Id!;
                            itemModel1.ItemName = args.AddToQuickAccessToolbar[i].Types![j].ItemName!;
                            itemModel1.PrefixIcon = args.AddToQuickAccessToolbar[i].Types![j].PrefixIcon!;
                            itemModel1.Text = args.AddToQuickAccessToolbar[i].Types![j].Text!;
                            itemModel1.TooltipText = args.AddToQuickAccessToolbar[i].Types![j].TooltipText!;
                            itemModel1.Type = args.AddToQuickAccessToolbar[i].Types![j].Type!;
                            itemModel1.Separator = args.AddToQuickAccessToolbar[i].Types![j].Separator;
                            itemModel1.SplitButton = args.AddToQuickAccessToolbar[i].Types![j].SplitButton;
                            itemModel1.ColorPickerSettings = args.AddToQuickAccessToolbar[i].Types![j].ColorPickerSettings!;
                            childList.Add(itemModel1);
                        }
                    }
                    itemModel.Types = childList;
                    newList.Add(itemModel);
                }
                // RemoveFromQuickAccessToolbar is turned into a string, so it must be non-null
                // here.
                var cross = new CrossPlatformLibrary.QuickAccessToolbarEventArgs() { IsInend = args.IsInend, QuickAccessToolbarItemType = args.QuickAccessToolbarItemType, Index = args.Index, AddToQuickAccessToolbar = newList, RemoveFromQuickAccessToolbar = args!.RemoveFromQuickAccessToolbar!.ToString()!, IsPreventable = args!.IsPreventable };
                await QuickAccessToolbarChanging.InvokeAsync(cross);
                var newListTwo = new List<ImageEditorToolbarItemModel>();
                // The handler's list is copied back field by field the same way, so added, removed
                // or changed items reach the script side. IsPreventable is also taken from the
                // handler.
                for (var i = 0; i < cross.AddToQuickAccessToolbar.Count; i++)
                {
                    var itemModel = new ImageEditorToolbarItemModel();
                    itemModel.BackIcon = cross.AddToQuickAccessToolbar[i].BackIcon!;
                    itemModel.CssClass = cross.AddToQuickAccessToolbar[i].CssClass!;
                    itemModel.DeleteButtonClass = cross.AddToQuickAccessToolbar[i].DeleteButtonClass!;
                    itemModel.Disabled = cross.AddToQuickAccessToolbar[i].Disabled;
                    itemModel.Id = cross.AddToQuickAccessToolbar[i].Id!;
                    itemModel.ItemName = cross.AddToQuickAccessToolbar[i].ItemName!;
                    itemModel.PrefixIcon = cross.AddToQuickAccessToolbar[i].PrefixIcon!;
                    itemModel.Text = cross.AddToQuickAccessToolbar[i].Text!;
                    itemModel.TooltipText = cross.AddToQuickAccessToolbar[i].TooltipText!;
                    itemModel.Type = cross.AddToQuickAccessToolbar[i].Type!;
                    itemModel.Separator = cross.AddToQuickAccessToolbar[i].Separator;
                    itemModel.SplitButton = cross.AddToQuickAccessToolbar[i].SplitButton;
                    itemModel.ColorPickerSettings = cross.AddToQuickAccessToolbar[i].ColorPickerSettings!;
                    var childList = new List<ImageEditorToolbarItemModel>();
                    if (cross.AddToQuickAccessToolbar[i].Types != null)
                    {
                        for (var j = 0; j < cross.AddToQuickAccessToolbar[i].Types!.Count; j++)
                        {
                            var itemModel1 = new ImageEditorToolbarItemModel();
                            itemModel1.BackIcon = cross.AddToQuickAccessToolbar[i].Types![j].BackIcon!;
                            itemModel1.CssClass = cross.AddToQuickAccessToolbar[i].Types![j].CssClass!;
                            itemModel1.DeleteButtonClass = cross.AddToQuickAccessToolbar[i].Types![j].DeleteButtonClass!;
                            itemModel1.Disabled = cross.AddToQuickAccessToolbar[i].Types![j].Disabled;
                            itemModel1.Id = cross.AddToQuickAccessToolbar[i].Types![j].Id!;
                            itemModel1.ItemName = cross.AddToQuickAccessToolbar[i].Types![j].ItemName!;
                            itemModel1.PrefixIcon = cross.AddToQuickAccessToolbar[i].Types![j].PrefixIcon!;
                            itemModel1.Text = cross.AddToQuickAccessToolbar[i].Types![j].Text!;
                            itemModel1.TooltipText = cross.AddToQuickAccessToolbar[i].Types![j].TooltipText!;
                            itemModel1.Type = cross.AddToQuickAccessToolbar[i].Types![j].Type!;
                            itemModel1.Separator = cross.AddToQuickAccessToolbar[i].Types![j].Separator;
                            itemModel1.SplitButton = cross.AddToQuickAccessToolbar[i].Types![j].SplitButton;
                            itemModel1.ColorPickerSettings = cross.AddToQuickAccessToolbar[i].Types![j].ColorPickerSettings!;
                            childList.Add(itemModel1);
                        }
                    }
                    itemModel.Types = childList;
                    newListTwo.Add(itemModel);
                }
                args.AddToQuickAccessToolbar = newListTwo;
                args.IsPreventable = cross.IsPreventable;
            }
            return args!;
        }

        /// <summary>
        /// Triggers after opening or adding the image to the control.
        /// </summary>
        /// <param name="action">Passes the fileOpen action. Fileopen contains fileOpen and fileOpened.</param>
        /// <param name="args">Passes fileOpen event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task FileOpenEventAsync(string action, FileOpenEventArgs args)
        {
            if (action == "fileOpen")
            {
                if (FileOpening.HasDelegate)
                {
                    // Only IsPreventable is read back after FileOpening; changes to the file name
                    // or other fields do not return to the script side.
                    var cross = new CrossPlatformLibrary.FileOpenEventArgs() { Status = args.Status, FileName = args.FileName, MimeType = args.MimeType, FullName = args.FullName, CancelOption = args.CancelOption, FileSize = args.FileSize, IsPreventable = args.IsPreventable };
                    await FileOpening.InvokeAsync(cross);
                    args.IsPreventable = cross.IsPreventable;
                }
            }
            else
            {
                if (FileOpened.HasDelegate)
                {
                    // The opened notification carries only the custom size, fill color and reset
                    // options, not the file details.
                    var cross = new CrossPlatformLibrary.FileOpenEventArgs() { CustomFillColor = args.CustomFillColor, CustomHeight = args.CustomHeight, CustomWidth = args.CustomWidth, CustomIsRatio = args.CustomIsRatio, ResetChanges = args.ResetChanges };
                    await FileOpened.InvokeAsync(cross);
                }
            }
        }

        /// <summary>
        /// Triggers before exporting and after. 
        /// </summary>
        /// <param name="action">Passes the saving action. Action contains exporting and exported.</param>
        /// <param name="args">Passes the save event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<SaveEventArgs> BeforeSaveEventAsync(string action, SaveEventArgs args)
        {
            if (action == "exporting")
            {
                if (Exporting.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.SaveEventArgs() { FileName = args.FileName , IsPreventable = args.IsPreventable };
                    await Exporting.InvokeAsync(cross);
                    args.IsPreventable = cross.IsPreventable;
                    // The exporting handler's file name is stored in UploadSettings rather than in
                    // args.
                    UploadSettings.FileName = cross.FileName;
                }
            }
            else
            {
                if (Exported.HasDelegate)
                {
                    // AzureResponse is cast to the internal response type, so the script side must
                    // send a value of that type.
                    var cross = new CrossPlatformLibrary.SaveEventArgs() { AzureResponse = (CrossPlatformLibrary.AzureCloudResponse)args.AzureResponse!, FileName =args!.FileName! };
                    await Exported.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before applying the filter.
        /// </summary>
        /// <param name="action">Passes the filter action. Action contains filter and filtered.</param>
        /// <param name="args">Passes the filter event arguments.</param>
        /// <param name="filteredArgs">Passes the filtered event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<ImageFilterEventArgs> OnImageFilterEventAsync(string action, ImageFilterEventArgs args, ImageFilteredEventArgs filteredArgs)
        {
            if (action == "filter")
            {
                if (Filtering.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.ImageFilterEventArgs() { IsPreventable = args.IsPreventable, Type = args.Type };
                    await Filtering.InvokeAsync(cross);
                    // Only the filter type is taken back from the handler.
                    args.Type = cross.Type;
                }
            }
            else
            {
                if (Filtered.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.ImageFilteredEventArgs() { Type = EnumConversion.ConvertEnum<ImageEditorFilterType>(filteredArgs!.Type!) };
                    await Filtered.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before and after the finetune.
        /// </summary>
        /// <param name="action">Passes the action.</param>
        /// <param name="args">Passes the finetune event arguments.</param>
        /// <param name="finetunedArgs">Passes the finetuned event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<FinetuneEventArgs> OnFinetuneValueChangeAsync(string action, FinetuneEventArgs args, FinetuneValueChangedEventArgs finetunedArgs)
        {
            if (action == "finetuneValueChanging")
            {
                if (FinetuneValueChanging.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.FinetuneEventArgs() { BlurValue = args.BlurValue, BrightnessValue = args.BrightnessValue, ContrastValue = args.ContrastValue, HueValue = args.HueValue, IsPreventable = args.IsPreventable, OpacityValue = args.OpacityValue, SaturationValue = args.SaturationValue, ZoomValue = args.ZoomValue };
                    await FinetuneValueChanging.InvokeAsync(cross);
                    args.BlurValue = cross.BlurValue;
                    args.BrightnessValue = cross.BrightnessValue;
                    args.ContrastValue = cross.ContrastValue;
                    args.HueValue = cross.HueValue;
                    args.OpacityValue = cross.OpacityValue;
                    args.SaturationValue = cross.SaturationValue;
                    args.ZoomValue = cross.ZoomValue;
                }
            }
            else
            {
                if (FinetuneValueChanged.HasDelegate)
                {
                    // finetunedArgs is dereferenced here, so it must be present whenever the
                    // action is not "finetuneValueChanging".
                    var cross = new CrossPlatformLibrary.FinetuneValueChangedEventArgs() { BlurValue = finetunedArgs.BlurValue, BrightnessValue = finetunedArgs.BrightnessValue, ContrastValue = finetunedArgs.ContrastValue, HueValue = finetunedArgs.HueValue, OpacityValue = finetunedArgs.OpacityValue, SaturationValue = finetunedArgs.SaturationValue, ZoomValue = finetunedArgs.ZoomValue };
                    await FinetuneValueChanged.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before, while and after resizing the image.
        /// </summary>
        /// <param name="action">Passes the action.</param>
        /// <param name="args">Passes the resize event arguments.</param>
        /// <param name="resizeArgs">Passes the resize event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<ImageResizeEventArgs> OnImageResizingAsync(string action, ImageResizeEventArgs args, ImageResizedEventArgs resizeArgs)
        {
            if(action == "resize")
            {
                if(Resizing.HasDelegate == true)
                {
                    // The resize handler may change AspectRatio and AllowedOffset, and both are
                    // copied back.
                    var cross = new CrossPlatformLibrary.ImageResizeEventArgs() { AllowedOffset = args.AllowedOffset, AspectRatio = args.AspectRatio, IsPreventable = args.IsPreventable };
                    await Resizing.InvokeAsync(cross);
                    args.AspectRatio = cross.AspectRatio;
                    args.AllowedOffset = cross.AllowedOffset;
                }
            }
            else if(action == "resized")
            {
                if(Resized.HasDelegate == true)
                {
                    var cross = new CrossPlatformLibrary.ImageResizedEventArgs() { AspectRatio = resizeArgs.AspectRatio };
                    await Resized.InvokeAsync(cross);
                }
            }
            else
            {
                // Any action other than resize or resized is treated as a dragger move and raises
                // OnDraggerMoveChange with the resized argument shape.
                if(OnDraggerMoveChange.HasDelegate == true)
                {
                    var cross = new CrossPlatformLibrary.ImageResizedEventArgs() { AspectRatio = resizeArgs.AspectRatio };
                    await OnDraggerMoveChange.InvokeAsync(cross);
                }
            }
            return args!;
        }

        /// <summary>
        /// Triggers before moving, sizing and after moving and sizing a frame.
        /// </summary>
        /// <param name="action">Passes the action </param>
        /// <param name="args">Passes the frame event arguments.</param>
        /// <param name="FrameChangedArgs">Passes the frame changed event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<FrameChangeEventArgs> OnFrameChangingAsync(string action, FrameChangeEventArgs args, FrameChangedEventArgs FrameChangedArgs)
        {
            if (action == "frameChanging")
            {
                if(FrameChanging.HasDelegate)
                {
                    // Every frame value is handed to the handler and copied back one by one, so
                    // all of them can be overridden before the frame is drawn.
                    var cross = new CrossPlatformLibrary.FrameChangeEventArgs() {Value = new CrossPlatformLibrary.FrameChangeValueSettings() { Border = args.Value.Border!, Color = args.Value.Color, GradientColor = args.Value.GradientColor, Inset = args.Value.Inset, Lines = args.Value.Lines, Offset = args.Value.Offset, Radius = args.Value.Radius, Size = args.Value.Size }, IsPreventable = args.IsPreventable };
                    await FrameChanging.InvokeAsync(cross);
                    args.Value.Border = cross.Value.Border!;
                    args.Value.Color = cross.Value.Color;
                    args.Value.GradientColor = cross.Value.GradientColor;
                    args.Value.Inset = cross.Value.Inset;
                    args.Value.Lines = cross.Value.Lines;
                    args.Value.Offset = cross.Value.Offset;
                    args.Value.Radius = cross.Value.Radius;
                    args.Value.Size = cross.Value.Size;
                }
            }
            else
            {
                if(FrameChanged.HasDelegate)
                {
                    var cross = new CrossPlatformLibrary.FrameChangedEventArgs() { Border = FrameChangedArgs.Border };
                    await FrameChanged.InvokeAsync(cross);
                }
            }
            return args!;
        }


        /// <summary>
        /// Triggers while performing some actions.
        /// </summary>
        /// <param name="args">Passes the history event arguments.</param>
        /// <returns></returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<HistoryChangedEventArgs> OnHistoryChangedAsync(HistoryChangedEventArgs args)
        {
            // HistoryChanged is raised without a HasDelegate check, and the key and undo/redo
            // flags are taken back from the handler.
            var cross = new CrossPlatformLibrary.HistoryChangedEventArgs() { Key = args.Key, ReDoEnabled = args.ReDoEnabled, UnReDoEnabled = args.UnReDoEnabled };
            await HistoryChanged.InvokeAsync(cross);
            args.Key = cross.Key;
            args.ReDoEnabled = cross.ReDoEnabled;
            args.UnReDoEnabled = cross.UnReDoEnabled;
            return args!;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the ImageEditor and optionally releases the managed resources.
        /// </summary>
        internal override void ComponentDispose()
        {
            // Cleanup runs only after a render, because before that no script-side instance
            // exists.
            if(IsRendered == true)
            {            // Destroy the component.
            // The destroy call is not awaited; OnDestroyed runs when it finishes, and disposal
            // continues meanwhile.
            base.InvokeMethod("sfBlazor.ImageEditor.destroy", new object[] { dataId }).ContinueWith(OnDestroyed, TaskScheduler.Current);
                if (HtmlAttributes != null)
                {
                    HtmlAttributes.Clear();
                }
                // Window-level disposal is also started without awaiting it.
                WindowInstanceDispose(dataId).ConfigureAwait(false);
                if (fillColorDropdownButton != null)
                {
                    fillColorDropdownButton = null!;
                }
                if (strokeColorDropdownButton != null)
                {
                    strokeColorDropdownButton = null!;
                }
                if (penColorDropdownButton != null)
                {
                    penColorDropdownButton = null!;
                }
                if (lineColorDropdownButton != null)
                {
                    lineColorDropdownButton = null!;
                }
                if (fontColorDropdownButton != null)
                {
                    fontColorDropdownButton = null!;
                }
                if (frameColorDropdownButton != null)
                {
                    frameColorDropdownButton = null!;
                }
                if (frameGradientDropdownButton != null)
                {
                    frameGradientDropdownButton = null!;
                }
                if (textStrokeColorDropdownButton != null)
                {
                    textStrokeColorDropdownButton = null!;
                }
                if (textBgColorDropdownButton != null)
                {
                    textBgColorDropdownButton = null!;
                }
                if(Delegates != null)
                    Delegates = null!;
                if (UploadSettings != null)
                    UploadSettings = null!;
                if (toolbar != null)
                    toolbar = null!;
                if (QuickAccessToolbar != null)
                    QuickAccessToolbar = null!;
                if (Toolbar != null)
                    Toolbar = null!;
                if (cropToolbarItem != null)
                    cropToolbarItem = null!;
                if (annotationToolbarItem != null)
                    annotationToolbarItem = null!;
                if (shapeToolbarItem != null)
                    shapeToolbarItem = null!;
                if (noBorderShapeToolbarItem != null)
                    noBorderShapeToolbarItem = null!;
                if (zOrderItems != null)
                    zOrderItems = null!;
                if (fontFamilyToolbarItem != null)
                    fontFamilyToolbarItem = null!;
                if (fontSizeToolbarItem != null)
                    fontSizeToolbarItem = null!;
                if (arrowToolbarItem != null)
                    arrowToolbarItem = null!;
                if (rectRadiusToolbarItem != null)
                    rectRadiusToolbarItem = null!;
                if (frameSizeToolbarItem != null)
                    frameSizeToolbarItem = null!;
                if (frameRadiusToolbarItem != null)
                    frameRadiusToolbarItem = null!;
                if (frameAmntToolbarItem != null)
                    frameAmntToolbarItem = null!;
                if (frameBorderToolbarItem != null)
                    frameBorderToolbarItem = null!;
                if (saveToolbarItem != null)
                    saveToolbarItem = null!;
            }
        }

        /// <summary>
        /// Uses to specify the Image Editor elements as its child elements.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Specifies the CSS class.
        /// </summary>
        [Parameter] public string? CssClass { get; set; }

        /// <summary>
        /// Specifies the toolbar options for the image editor, allowing users to configure built in or custom editing options.
        /// </summary>
        [Parameter] public List<ImageEditorToolbarItemModel>? Toolbar { get; set; }

        /// <summary>
        /// Enables or disables image smoothing. By default, image smoothing is enabled, which allows the image to resize smoothly when zoomed or rotated. To resize the image non-smoothly, set the property of <see cref="EnableImageSmoothing"/> to false.
        /// </summary>
        [Parameter]  public bool EnableImageSmoothing{ get; set; }

        /// <summary>
        /// Allows to read-only with Open and Export functionality to view the image or add annotation only.
        /// </summary>
        [Parameter] public bool IsReadOnly { get; set; }

        /// <summary>
        /// Specifies the HTML attributes of the ImageEditor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter(CaptureUnmatchedValues = true)]
        public Dictionary<string, object>? HtmlAttributes { get; set; }

        /// <summary>
        /// Clears the selection created in the ImageEditor component.
        /// </summary>
        /// <param name="resetCrop">Defines whether to reset the crop selection.</param>
        public async Task ClearSelectionAsync(bool resetCrop = false)
        {
            // The crop selection is reset only when resetCrop is true.
            await base.InvokeMethod("sfBlazor.ImageEditor.clearSelection", dataId, resetCrop);
        }

        /// <summary>
        /// Crop the selection created in image.
        /// </summary>
        public async Task<bool> CropAsync()
        {
            return await base.InvokeMethod<bool>("sfBlazor.ImageEditor.crop", false, dataId);
        }

        /// <summary>
        /// Flips the image
        /// <para>Horizontal - Flips the image horizontally.</para>
        /// <para>Vertical - Flips the image vertically.</para>
        /// </summary>
        /// <param name="direction">Defines the direction to the flip the image..</param>
        public async Task FlipAsync(ImageEditorDirection direction)
        {
            await base.InvokeMethod("sfBlazor.ImageEditor.flip", dataId, direction);
        }

        /// <summary>
        /// Gets the uncompressed original byte array of the images.
        /// </summary>
        public async Task<byte[]> GetImageDataAsync()
        {
            string? data = await base.InvokeMethod<string>("sfBlazor.ImageEditor.getImageDataUrl", false, dataId);
            // The data URL is split at its first comma and only the part after it, the base64
            // payload, is decoded; a null result from the script side gives null instead of an
            // exception.
            return data!=null? Convert.FromBase64String(data.Split(',')[1]):null!;
        }

        /// <summary>
        /// Gets the data url of the current edited state of the image. If includeAnnotations is false, generates the data url without annotations. By default dataUrl is generated along with annotations.
        /// </summary>
        /// <param name="includeAnnotations">Defines whether to include annotations in the data url or not. By default, includeAnnotations passed with true.</param>
        public async Task<string> GetImageDataUrlAsync(bool includeAnnotations = true)
        {
            return await base.InvokeMethod<string>("sfBlazor.ImageEditor.getImageDataUrl", false, dataId, includeAnnotations);
        }

        /// <summary>
        /// Loads the image from the specified URL.
        /// </summary>
        /// <param name="data">Specifies the url of the image to be loaded in the image editor.</param>
        /// <param name="resetChanges">Specifies whether to undo or retain the changes made to the previous image after loading a new image.</param>
        /// <param name="fillColor">Specifies the background color for blank areas. Default value is transparent.</param>
        /// <param name="width">Defines the width of the custom image.</param>
        /// <param name="height">Defines the height of the custom image.</param>
        /// <param name="isAspectRatio">Defines whether the width and height of the custom image has to be maintained or not. By default, it is false.</param>
        public async Task OpenAsync(object data, bool resetChanges = true, string fillColor = "", int width = -1, int height = -1, bool isAspectRatio = false)
        {
            int? imgWidth = width;
            int? imgHeight = height;
            // -1 is the marker for "not given"; it becomes null so the script side applies its own
            // default.
            if (width == -1)
            {
                imgWidth = default;
            }
            if (height == -1)
            {
                imgHeight = default;
            }
            // The arguments are passed in the order the script-side open function takes them.
            await base.InvokeMethod("sfBlazor.ImageEditor.open", dataId, data, resetChanges, fillColor, imgWidth!, imgHeight!, isAspectRatio);
        }

        /// <summary>
        /// Reset all the modifications made in image editor to its initial state.
        /// </summary>
        public async Task ResetAsync()
        {
            await base.InvokeMethod("sfBlazor.ImageEditor.reset", dataId);
        }

        /// <summary>
        /// Rotates the image.
        /// </summary>
        /// <param name="degree">Defines the specified degree to rotate the image.</param>
        public async Task<bool> RotateAsync(int degree)
        {
            return await base.InvokeMethod<bool>("sfBlazor.ImageEditor.rotate", false, dataId, degree);
        }

        /// <summary>
        /// Saves the image - exports the image as a JSON object or downloads the image, based on the exportAsBlob attribute in UploadSettings.
        /// </summary>
        /// <param name="fileName">Defines the name of the Exported image.</param>
        /// <param name="fileType">Defines the output image type.</param>
        /// <param name="imageQuality">Defines the quality of the output image. The range is from 0 to 1. Where 1 represents the 100% quality, 0.5 represents the 50% quality, and 0 represents 0% quality.</param>
        public async Task ExportAsync(string fileName = "", ImageEditorFileType fileType = ImageEditorFileType.PNG, double imageQuality = 1)
        {
            await base.InvokeMethod("sfBlazor.ImageEditor.save", dataId, fileType, fileName, imageQuality);
        }

        /// <summary>
        /// Selects current drawing state for shapes based on the type passed.
        /// </summary>
        /// <param name="type">Define the shape type that has to be drawn.</param>
        /// <param name="startX">Defines the x-position of the initial selection point.</param>
        /// <param name="startY">Defines the y-position of the initial selection point.</param>
        /// <param name="width">Defines the width of the cropping area, in pixels.</param>
        /// <param name="height">Defines the height of the cropping area, in pixels.</param>
        public async Task SelectAsync(String type, double startX = -1, double startY = -1, double width = -1, double height = -1)
        {
            double? CropX = startX;
            double? CropY = startY;
            double? CropWidth = width;
            double? CropHeight = height;
            // -1 in any position means unset and becomes null, so a real coordinate of -1 cannot
            // be requested.
            if (startX == -1)
            {
                CropX = default;
            }
            if (startY == -1)
            {
                CropY = default;
            }
            if (width == -1)
            {
                CropWidth = default;
            }
            if (height == -1)
            {
                CropHeight = default;
            }

            // The false passed after the type is a fixed flag that callers of this method cannot
            // change.
            await base.InvokeMethod("sfBlazor.ImageEditor.select", dataId, type, false, CropX, CropY, CropWidth, CropHeight);
        }

        /// <summary>
        /// Enables the freehand draw to draw freehand edits in the image editor.
        /// </summary>
        public async Task EnableFreehandDrawAsync()
        {
            await base.InvokeMethod("sfBlazor.ImageEditor.freehandDraw", dataId, true);
        }

        /// <summary>
        /// Disable the freehand draw to draw freehand edits in the image editor.
        /// </summary>
        public async Task DisableFreehandDrawAsync()
        {
            await base.InvokeMethod("sfBlazor.ImageEditor.freehandDraw", dataId, false);
        }
        
        /// <summary>
        /// Zooms in the image programmatically.
        /// </summary>
        /// <param name="zoomFactor">Defines the level to which the zoomPoint or the Image has to be zoomed. If the value given is negative, the image zooms out.</param>
        /// <param name="zoomPoint">Defines the point which has to be zoomed in/out.</param>
        public async Task ZoomAsync(double zoomFactor,ImageEditorPoint zoomPoint = null!)
        {
            // A null zoom point is passed through unchanged.
            await base.InvokeMethod("sfBlazor.ImageEditor.zoom", dataId, zoomFactor,zoomPoint);
        }
        
        /// <summary>
        /// Draws an ellipse in the image programmatically.
        /// </summary>
        /// <param name="x">Defines the horizontal origin of the ellipse.</param>
        /// <param name="y">Defines the vertical origin of the ellipse.</param>
        /// <param name="radiusX">Defines the horizontal radius of the ellipse.</param>
        /// <param name="radiusY">Defines the vertical radius of the ellipse.</param>
        /// <param name="strokeWidth">Defines the stroke thickness of the drawn annotation.</param>
        /// <param name="strokeColor">Specifies the stroke color of the drawn annotation.</param>
        /// <param name="fillColor">Specifies the fill color of the drawn annotation.</param>
        /// <param name="degree">Defines the rotated angle of the shape.</param>
        /// <param name="isSelected">Defines whether the drawn annotation has to be selected or not.</param>
        /// <returns></returns>
        public async Task<bool> DrawEllipseAsync(double x = -1, double y = -1, double radiusX = -1, double radiusY = -1, double strokeWidth = -1, string strokeColor = "", string fillColor = "", double degree = -1, bool isSelected = false)
        {
            double? X = x;
            double? Y = y;
            double? RadiusX = radiusX;
            double? RadiusY = radiusY;
            double? StrokeWidth = strokeWidth;
            double? Degree = degree;

            // Each -1 becomes null so the script side chooses the default; for example,
            // DrawEllipseAsync(10, 20) sends only x and y.
            if (x == -1)
            {
                X = default;
            }
            if (y == -1)
            {
                Y = default;
            }
            if (radiusX == -1)
            {
                RadiusX = default;
            }
            if (radiusY == -1)
            {
                RadiusY = default;
            }
            if (strokeWidth == -1)
            {
                StrokeWidth = default;
            }
            // A degree of -1 cannot be requested directly; it is treated as not given.
            if (degree == -1)
            {
                Degree = default;
            }

            return await base.InvokeMethod<bool>("sfBlazor.ImageEditor.drawEllipse", false, dataId, X, Y, RadiusX, RadiusY, StrokeWidth, strokeColor, fillColor, Degree, isSelected);
        }
    }
}
