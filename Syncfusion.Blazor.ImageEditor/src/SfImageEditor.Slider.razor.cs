#nullable disable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using System.ComponentModel;
using Syncfusion.Blazor.SplitButtons;
using Microsoft.AspNetCore.Components.Rendering;
using System.Text.Json;

namespace Syncfusion.Blazor.ImageEditor
{
    /// <summary>
    /// Represents the Blazor ImageEditor component that allows to edit and transform images with built-in tools.
    /// </summary>
    /// <example>
    /// <code>
    /// &lt;SfImageEditor Height="500px" Width="780px" @ref="@ImageEditorObj"&gt;
    /// &lt;/SfImageEditor&gt;
    /// </code>
    /// </example>
    public partial class SfImageEditor : SfBaseComponent
    {
        /// <summary>
        /// Sets the slider label, value, id and range for the given tool and returns an anonymous
        /// object with sliderValue, sliderMin and sliderMax. An item outside the listed names
        /// leaves every slider field unchanged, but the component still re-renders and the current
        /// values are still returned.
        /// </summary>
        internal async Task<object> InvokeSlider(string item, string text, int sliderCurrentValue)
        {
            // Only these item names change slider state. "crop" appears twice in the list, so
            // removing one of them changes nothing.
            if(item == "finetune" || item == "brightness" ||
               item == "crop" || item == "contrast" ||
               item == "hue" || item == "saturation" ||
               item == "opacity" || item == "blur" ||
               item == "exposure" ||
               item == "transparency" || item == "crop" || item == "redact" || item == "redactblur" || item == "pixelate" )
            {
                // The label is chosen before the range switch. "finetune" and "brightness" are
                // labeled again inside the switch, so whatever label this chain sets for them is
                // overwritten there.
                if (item == "finetune")
                {
                    // When Localizer is null or returns null, the fallback English text is used.
                    sliderLabel = Localizer?.GetText("ImageEditor_SliderLabel") ?? "Brightness";
                }
                else if (item == "crop" && IsDevice)
                {
                    // On a device, crop shows a straighten label. Off a device, crop keeps
                    // whatever sliderLabel it had before, because the final else excludes "crop".
                    sliderLabel = Localizer?.GetText("ImageEditor_StraightenTooltip") ?? "Straighten";
                }
                else if (item == "redact")
                {
                    // Only "redact" gets the blur label. "redactblur" falls through to the
                    // caller's text below.
                    sliderLabel = Localizer?.GetText("ImageEditor_BlurTooltip") ?? "Blur";
                }
                else if (item != "crop")
                {
                    // By default the label is the caller-supplied text. The two branches below
                    // replace it for "transparency" and "pixelate".
                    sliderLabel = text;
                    if (item ==  "transparency")
                    {
                        sliderLabel = Localizer?.GetText("ImageEditor_OpacityTooltip") ?? "Opacity";
                    }
                    else if(item == "pixelate")
                    {
                        sliderLabel = Localizer?.GetText("ImageEditor_Pixel_Size") ?? "Pixel Size";
                    }
                }
                // The value is stored as given and is not clamped to the range set below. For
                // example, a value of 150 with a 100 maximum is returned as 150.
                sliderValue = sliderCurrentValue;
                // The item name becomes the slider id, so later code can tell which tool the
                // slider belongs to.
                sliderId = item;

                // Each fine-tune case uses the matching FinetuneSettings range when one is
                // configured. Otherwise it falls back to the built-in defaults shown in each case.
                switch (item)
                {
                    // "brightness" and "finetune" share the Brightness range. The label is reset
                    // here so both items show the brightness label.
                    case "brightness":
                    case "finetune":
                        sliderLabel = Localizer?.GetText("ImageEditor_SliderLabel") ?? "Brightness";
                        if (FinetuneSettings != null && FinetuneSettings.Brightness != null)
                        {
                            sliderMax = FinetuneSettings.Brightness.Max;
                            sliderMin = FinetuneSettings.Brightness.Min;
                        }
                        else
                        {
                            // The default brightness range is symmetric, -100 to 100, so 0 sits in
                            // the middle.
                            sliderMax = 100;
                            sliderMin = -100;
                        }
                        break;
                    case "contrast":
                        if (FinetuneSettings != null && FinetuneSettings.Contrast != null)
                        {
                            sliderMax = FinetuneSettings.Contrast.Max;
                            sliderMin = FinetuneSettings.Contrast.Min;
                        }
                        else
                        {
                            sliderMax = 100;
                            sliderMin = -100;
                        }
                        break;
                    case "hue":
                        if (FinetuneSettings != null && FinetuneSettings.Hue != null)
                        {
                            sliderMax = FinetuneSettings.Hue.Max;
                            sliderMin = FinetuneSettings.Hue.Min;
                        }
                        else
                        {
                            // The default hue range starts at 0 instead of -100, unlike
                            // brightness, contrast, saturation and exposure.
                            sliderMax = 100;
                            sliderMin = 0;
                        }
                        break;
                    case "saturation":
                        if (FinetuneSettings != null && FinetuneSettings.Saturation != null)
                        {
                            sliderMax = FinetuneSettings.Saturation.Max;
                            sliderMin = FinetuneSettings.Saturation.Min;
                        }
                        else
                        {
                            sliderMax = 100;
                            sliderMin = -100;
                        }
                        break;
                    case "opacity":
                    // "transparency" shares the Opacity settings and its default 0 to 100 range,
                    // even though it was given its own label above.
                    case "transparency":
                        if (FinetuneSettings != null && FinetuneSettings.Opacity != null)
                        {
                            sliderMax = FinetuneSettings.Opacity.Max;
                            sliderMin = FinetuneSettings.Opacity.Min;
                        }
                        else
                        {
                            sliderMax = 100;
                            sliderMin = 0;
                        }
                        break;
                    case "blur":
                        if (FinetuneSettings != null && FinetuneSettings.Blur != null)
                        {
                            sliderMax = FinetuneSettings.Blur.Max;
                            sliderMin = FinetuneSettings.Blur.Min;
                        }
                        else
                        {
                            sliderMax = 100;
                            sliderMin = 0;
                        }
                        break;
                    case "exposure":
                        if (FinetuneSettings != null && FinetuneSettings.Exposure != null)
                        {
                            sliderMax = FinetuneSettings.Exposure.Max;
                            sliderMin = FinetuneSettings.Exposure.Min;
                        }
                        else
                        {
                            sliderMax = 100;
                            sliderMin = -100;
                        }
                        break;
                    // Crop straightening is a fixed -45 to 45 range that ignores FinetuneSettings.
                    // Turning past 45 degrees either way is not allowed by the slider.
                    case "crop":
                        sliderMax = 45;
                        sliderMin = -45;
                        break;
                    // The redaction tools share a fixed 10 to 100 range. The minimum of 10 stops
                    // the slider from reaching zero blur or pixel size.
                    case "redact":
                    case "redactblur":
                    case "pixelate":
                        sliderMax = 100;
                        sliderMin = 10;
                        break;
                }
            }
            // The re-render is marshalled through InvokeAsync so it runs on the renderer's
            // context, even when this method is called from JavaScript interop.
            await InvokeAsync(StateHasChanged);
            // Only the value and range go back to the caller. The label and id reach the UI
            // through the re-render above.
            return new { sliderValue, sliderMin, sliderMax };
        }

        /// <summary>
        /// Runs the user's ToolbarCreated callback first, then notifies the script side. The script
        /// call runs whether or not a callback is attached.
        /// </summary>
        internal async Task BindToolbarEvents()
        {
            // Delegates may be null. The null-conditional operator together with the == true
            // comparison skips the callback in that case.
            if (Delegates?.ToolbarCreated.HasDelegate == true)
            {
                await Delegates.ToolbarCreated.InvokeAsync();
            }
            await InvokeMethod("sfBlazor.ImageEditor.toolbarCreated", dataId);
        }

        /// <summary>
        /// Forwards zoom notifications to the user's callbacks. The returned args object may have
        /// been changed by a Zooming handler, so the caller can read them back.
        /// </summary>
        internal async Task<ZoomEventArgs> OnAction(string action, ZoomEventArgs args, ZoomedEventArgs zoomedArgs)
        {
            // "OnZoom" goes to Zooming with args and "Zoomed" goes to Zoomed with zoomedArgs. Any
            // other action calls nothing and returns args unchanged.
            if (Delegates?.Zooming.HasDelegate == true && action == "OnZoom")
            {
                await Delegates.Zooming.InvokeAsync(args);
            }
            else if (Delegates?.Zoomed.HasDelegate == true && action == "Zoomed")
            {
                await Delegates.Zoomed.InvokeAsync(zoomedArgs);
            }
            return args;
        }
    }


    /// <summary>
    /// Represents the item model of ImageEditor component.
    /// </summary>
    public class ImageEditorToolbarItemModel : ItemModel
    {
        /// <summary>
        /// Gets or sets the name of the ImageEditor toolbar item.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the toolbar item's name as the script side knows it, its icons and its sub-items.
        /// </summary>
        public string ItemName { get; set; }
        public string BackIcon { get; set; }
        public string DeleteButtonClass { get; set; }
        public bool Separator { get; set; }
        public bool SplitButton { get; set; }
        public Internal.ColorPickerArgs ColorPickerSettings { get; set; }
        public List<ImageEditorToolbarItemModel> Types { get; set; }
    }

    /// <summary>
    /// Represents the range and default value of a finetune option in the ImageEditor.
    /// </summary>
    public class ImageFinetuneValue
    {
        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public int Max { get; set; }
        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public int DefaultValue { get; set; }
    }

    /// <summary>
    /// Represents the position and size of an image or shape in the ImageEditor.
    /// </summary>
    public class ImageDimension
    {
        /// <summary>
        /// Gets or sets the image X value of Image or Shape.
        /// </summary>
        public double? X { get; set; }
        /// <summary>
        /// Gets or sets the image Y value of image or Shape.
        /// </summary>
        public double? Y { get; set; }
        /// <summary>
        /// Gets or sets the image Width.
        /// </summary>
        public double Width { get; set; }
        /// <summary>
        /// Gets or sets the image Height.
        /// </summary>
        public double Height { get; set; }
    }

    /// <summary>
    /// Represents the starting line Positions of the shape in the ImageEditor component.
    /// </summary>
    public class ImageEditorPoint
    {
        /// <summary>
        /// Gets or sets the value indicating the X position of the shape in the image editor.
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the value indicating the Y position of the shape in the image editor.
        /// </summary>
        public double Y { get; set; }
    }

    /// <summary>
    /// Represents the settings for a shape in the ImageEditor component.
    /// </summary>
    public class ShapeSettings
    {

        /// <summary>
        /// Represents a shape's unique id.
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Represents the type of shape.
        /// </summary>
        public ShapeType Type { get; set; }
        /// <summary>
        /// Represents the X position of the shape in the image editor.
        /// </summary>
        public double StartX { get; set; }

        /// <summary>
        /// Represents the Y position of the shape in the image editor.
        /// </summary>
        public double StartY { get; set; }

        /// <summary>
        /// Represents the width of the shape in the image editor.
        /// </summary>
        public double? Width { get; set; }

        /// <summary>
        /// Represents the height of the shape in the image editor.
        /// </summary>
        public double? Height { get; set; }

        /// <summary>
        /// Represents the stroke color of the shape border in the image editor.
        /// </summary>
        public string StrokeColor { get; set; } = "";

        /// <summary>
        /// Represents the stroke size of the border in the image editor.
        /// </summary>
        public int? StrokeWidth { get; set; } = null;

        /// <summary>
        /// Represents the fill color of the shape in the image editor.
        /// </summary>
        public string FillColor { get; set; } = "";

        /// <summary>
        /// Represents the radius of the shape in the image editor.
        /// </summary>
        public double? Radius { get; set; } = null;

        /// <summary>
        /// Represents the length of the line in the image editor.
        /// </summary>
        public double? Length { get; set; } = null;

        /// <summary>
        /// Represents the text to be added in the image editor.
        /// </summary>
        public string Text { get; set; } = "";

        /// <summary>
        /// Represents the font size of the text in the image editor.
        /// </summary>
        public double? FontSize { get; set; } = null;

        /// <summary>
        /// Represents the font family of the text in the image editor.
        /// </summary>
        public string FontFamily { get; set; } = "";

        /// <summary>
        /// Represents the font style of the text in the image editor.
        /// </summary>
        public string[] FontStyle { get; set; } = new string[] { };

        /// <summary>
        /// Represents the degree of direction for the arrow or line.
        /// </summary>
        public double? Degree { get; set; } = null;

        /// <summary>
        /// Represents the color of the shape in the image editor. 
        /// </summary>
        public string Color { get; set; } = "";

        /// <summary>
        /// Represents the opacity of the shape in the image editor.
        /// </summary>
        public double? Opacity { get; set; } = null;

        /// <summary>
        /// Represents the vector in x direction for ellipse.
        /// </summary>
        public double? RadiusX { get; set; } = null;

        /// <summary>
        /// Represents the vector in y direction for ellipse.
        /// </summary>
        public double? RadiusY { get; set; } = null;

        /// <summary>
        /// Represents the ending line in x direction for line.
        /// </summary>
        public double? EndX { get; set; } = null;

        /// <summary>
        /// Represents the ending line in y direction for line.
        /// </summary>
        public double? EndY { get; set; } = null;

        /// <summary>
        /// Represents the starting and ending line Positions of the shape in the Points Array.
        /// </summary>
        public ImageEditorPoint[] Points { get; set; } = new ImageEditorPoint[] { };

        /// <summary>
        /// Represents the require data in svg string format for redaction eraser.
        /// </summary>
        public string ImageData { get; set; } = "";

        /// <summary>
        /// Represents the arrow head type for arrow in the image editor.
        /// </summary>
        public ImageEditorArrowHeadType? ArrowHead { get; set; } = null;

        /// <summary>
        /// Represents the arrow tail type for arrow in the image editor.
        /// </summary>
        public ImageEditorArrowHeadType? ArrowTail { get; set; } = null;

        /// <summary>
        /// Represents the index of the shape in the shapes collection.
        /// </summary>
        public int? Index { get; set; } = null;

        /// <summary>
        /// Represent the Border Radius of the shape in the canvas.
        /// </summary>
        public double? BorderRadius { get; set; } = null;
    }

    /// <summary>
    /// Represents the settings for the redaction tool of the ImageEditor component.
    /// </summary>
    public class RedactSettings
    {
        /// <summary>
        /// Represents redact's shapes type.
        /// </summary>
        public RedactType Type { get; set; }
        /// <summary>
        /// Represents a redaction shape's unique id.
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// Represents the X position of the redact shape in the image editor.
        /// </summary>
        public double StartX { get; set; }
        /// <summary>
        /// Represents the Y position of the redact shape in the image editor.
        /// </summary>
        public double StartY { get; set; }
        /// <summary>
        /// Represents the width of the redact shape in the image editor.
        /// </summary>
        public double? Width { get; set; }
        /// <summary>
        /// Represents the height of the redact shape in the image editor.
        /// </summary>
        public double? Height { get; set; }

        /// <summary>
        /// Represents the blur intensity of the redact shape in the image editor.
        /// </summary>
        public double? BlurIntensity { get; set; }

        /// <summary>
        /// Represents the pixel size of the redact shape in the image editor.
        /// </summary>
        public double? PixelSize { get; set; }
    }

    /// <summary>
    /// Represents the settings for the crop selection of the ImageEditor component.
    /// </summary>
    public class CropSelectionSettings
    {
        /// <summary>
        /// Represents the type of the crop selection, such as 'crop' or 'circularCrop'.
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Represents the X position of the crop selection in the image editor.
        /// </summary>
        public double StartX { get; set; }
        /// <summary>
        /// Represents the Y position of the crop selection in the image editor.
        /// </summary>
        public double StartY { get; set; }
        /// <summary>
        /// Represents the width of the crop selection in the image editor.
        /// </summary>
        public double? Width { get; set; }
        /// <summary>
        /// Represents the height of the crop selection in the image editor.
        /// </summary>
        public double? Height { get; set; }
    }

    /// <summary>
    /// Represents the settings for a frame in the ImageEditor component.
    /// </summary>
    public class ImageFrameSettings
    {
        /// <summary>
        /// Gets or sets the type of the image frame.
        /// </summary>
        public FrameType Type { get; set; }
        /// <summary>
        /// Gets or sets the size of the image frame.
        /// </summary>
        public int Size { get; set; }
        /// <summary>
        /// Gets or sets the color of the image frame.
        /// </summary>
        public string Color { get; set; } = "#fff";
        /// <summary>
        /// Gets or sets the gradient color of the image frame.
        /// </summary>
        public string GradientColor { get; set; } = "";
        /// <summary>
        /// Gets or sets the inset of the image frame.
        /// </summary>
        public int? Inset { get; set; } = null;
        /// <summary>
        /// Gets or sets the offset of the image frame.
        /// </summary>
        public int? Offset { get; set; } = null;
        /// <summary>
        /// Gets or sets the border radius of the image frame.
        /// </summary>
        public int? BorderRadius { get; set; } = null;
        /// <summary>
        /// Gets or sets the line count of the image frame.
        /// </summary>
        public int? LineCount { get; set; } = null;
        /// <summary>
        /// Gets or sets the frame line style.
        /// </summary>
        public FrameLineStyle? FrameLineStyle { get; set; } = global::Syncfusion.Blazor.ImageEditor.FrameLineStyle.Solid;
    }

    /// <summary>
    /// Model class for dropdown item properties.
    /// </summary>
    public class ImageEditorDropDownItemModel
    {
        /// <summary>
        /// Gets or sets the value of the dropdown item.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the text of the dropdown item.
        /// </summary>
        public string Text { get; set; }
    }
}
