#nullable disable
using System.Collections.Generic;
using Syncfusion.Blazor.ImageEditor.Internal;

namespace Syncfusion.Blazor.ImageEditor
{
    // The event arguments, settings and enums of the image editor as the script side sends and receives
    // them. The component hands its own EventCallbacks the Internal twins, or (through ImageEditorEvents)
    // these.

    /// <summary>
    /// The zoom values before a zoom; the pan events carry their offset in the same type.
    /// </summary>
    public class ImageEditorZoomOldValueSettings : ImageEditorZoomValueSettings
    {
    }

    /// <summary>
    /// The zoom values after a zoom; the pan events carry their offset in the same type.
    /// </summary>
    public class ImageEditorZoomValueSettings
    {
        public double ZoomFactor { get; set; }
        public ImageEditorPoint ZoomPoint { get; set; }
        public ImageEditorPoint Offset { get; set; }
    }

    /// <summary>
    /// Arguments of the zooming event: the values before and after the zoom.
    /// </summary>
    public class ZoomEventArgs
    {
        public ImageEditorZoomOldValueSettings OldValue { get; set; }
        public ImageEditorZoomValueSettings Value { get; set; }
    }

    /// <summary>
    /// Arguments of the zoomed event.
    /// </summary>
    public class ZoomedEventArgs
    {
        public double ZoomFactor { get; set; }
        public ImageEditorPoint ZoomPoint { get; set; }
    }

    /// <summary>
    /// Arguments of the panning events: the offsets before and after.
    /// </summary>
    public class PanEventArgs
    {
        public bool IsPreventable { get; set; }
        public ImageEditorZoomOldValueSettings OldValue { get; set; }
        public ImageEditorZoomValueSettings Value { get; set; }
    }

    /// <summary>
    /// Arguments of a toolbar item click as the script side reports it.
    /// </summary>
    public class ImageEditorClickEventArgs
    {
        public string ItemName { get; set; }
        public ClientClickEventArgs ClientArgs { get; set; }
        public bool IsQAT { get; set; }
    }

    /// <summary>
    /// The degree of a rotation.
    /// </summary>
    public class ImageEditorRotateValueSettings
    {
        public int Degree { get; set; }
    }

    /// <summary>
    /// Arguments of the rotating event.
    /// </summary>
    public class RotateEventArgs
    {
        public bool IsPreventable { get; set; }
        public ImageEditorRotateValueSettings Value { get; set; }
    }

    /// <summary>
    /// Arguments of the rotated event.
    /// </summary>
    public class RotatedEventArgs
    {
        public int Degree { get; set; }
    }

    /// <summary>
    /// The direction of a flip.
    /// </summary>
    public class ImageEditorFlipValueSettings
    {
        public ImageEditorDirection Direction { get; set; }
    }

    /// <summary>
    /// Arguments of the flipping event.
    /// </summary>
    public class FlipEventArgs
    {
        public bool IsPreventable { get; set; }
        public ImageEditorFlipValueSettings Value { get; set; }
    }

    /// <summary>
    /// Arguments of the flipped event; the direction comes by name.
    /// </summary>
    public class FlippedEventArgs
    {
        public string Direction { get; set; }
    }

    /// <summary>
    /// The crop rectangle and the straighten degree.
    /// </summary>
    public class ImageEditorCropValueSettings
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public int Degree { get; set; }
    }

    /// <summary>
    /// Arguments of the cropping event.
    /// </summary>
    public class CropEventArgs
    {
        public bool IsPreventable { get; set; }
        public ImageEditorCropValueSettings Value { get; set; }
    }

    /// <summary>
    /// Arguments of the cropped event: the picture before and after, as data URLs.
    /// </summary>
    public class CroppedEventArgs
    {
        public bool IsPreventable { get; set; }
        public string OldImage { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// The drawing settings of a shape being changed.
    /// </summary>
    public class ImageEditorShapeChangeValueSettings
    {
        public ImageEditorDrawingShape ShapeType { get; set; }
        public double? StrokeWidth { get; set; }
        public ColorPickerArgs ColorSettings { get; set; }
        public double? Opacity { get; set; }
    }

    /// <summary>
    /// Arguments of the shape changing events.
    /// </summary>
    public class ShapeChangeEventArgs
    {
        public bool IsPreventable { get; set; }
        public ImageEditorShapeChangeValueSettings Value { get; set; }
    }

    /// <summary>
    /// Arguments of the shape changed event; the shape type comes by name.
    /// </summary>
    public class ShapeChangedEventArgs
    {
        public string ShapeType { get; set; }
        public double? StrokeWidth { get; set; }
        public ColorPickerArgs ColorSettings { get; set; }
        public double? Opacity { get; set; }
    }

    /// <summary>
    /// Arguments of the selection events.
    /// </summary>
    public class SelectionChangeEventArgs
    {
        public bool IsAction { get; set; }
        public bool IsPreventable { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// The selection arguments as they come back from a selecting handler.
    /// </summary>
    public class ImageEditorSelectionChangeEventArgs : SelectionChangeEventArgs
    {
    }

    /// <summary>
    /// Arguments of the quick access toolbar events: the items to show for the selected shape.
    /// </summary>
    public class QuickAccessToolbarEventArgs
    {
        public List<ImageEditorToolbarItemModel> AddToQuickAccessToolbar { get; set; }
        public object RemoveFromQuickAccessToolbar { get; set; }
        public List<ImageEditorToolbarItemModel> ToolbarItems { get; set; }
        public ShapeType Shape { get; set; }
        public bool IsInend { get; set; }
        public string QuickAccessToolbarItemType { get; set; }
        public int Index { get; set; }
        public bool IsPreventable { get; set; }
    }

    /// <summary>
    /// Arguments of the file opening and opened events.
    /// </summary>
    public class FileOpenEventArgs
    {
        public string Status { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public string FullName { get; set; }
        public bool CancelOption { get; set; }
        public double FileSize { get; set; }
        public bool IsPreventable { get; set; }
        public string CustomFillColor { get; set; }
        public int? CustomHeight { get; set; }
        public int? CustomWidth { get; set; }
        public bool CustomIsRatio { get; set; }
        public bool ResetChanges { get; set; }
    }

    /// <summary>
    /// Arguments of the exporting and exported events.
    /// </summary>
    public class SaveEventArgs
    {
        public string FileName { get; set; }
        public bool IsPreventable { get; set; }
        public object AzureResponse { get; set; }
    }

    /// <summary>
    /// Arguments of the filtering event.
    /// </summary>
    public class ImageFilterEventArgs
    {
        public bool IsPreventable { get; set; }
        public ImageEditorFilterType Type { get; set; }
    }

    /// <summary>
    /// Arguments of the filtered event; the filter comes by name.
    /// </summary>
    public class ImageFilteredEventArgs
    {
        public string Type { get; set; }
    }

    /// <summary>
    /// Arguments of the finetune value changing event.
    /// </summary>
    public class FinetuneEventArgs : FinetuneValueChangedEventArgs
    {
        public bool IsPreventable { get; set; }
    }

    /// <summary>
    /// Arguments of the finetune value changed event.
    /// </summary>
    public class FinetuneValueChangedEventArgs
    {
        public double? BlurValue { get; set; }
        public double? BrightnessValue { get; set; }
        public double? ContrastValue { get; set; }
        public double? HueValue { get; set; }
        public double? OpacityValue { get; set; }
        public double? SaturationValue { get; set; }
        public double? ZoomValue { get; set; }
    }

    /// <summary>
    /// Arguments of the image resizing event.
    /// </summary>
    public class ImageResizeEventArgs
    {
        public double AllowedOffset { get; set; }
        public bool AspectRatio { get; set; }
        public bool IsPreventable { get; set; }
    }

    /// <summary>
    /// Arguments of the image resized event.
    /// </summary>
    public class ImageResizedEventArgs
    {
        public bool AspectRatio { get; set; }
    }

    /// <summary>
    /// Arguments of the frame changing event.
    /// </summary>
    public class FrameChangeEventArgs
    {
        public bool IsPreventable { get; set; }
        public FrameChangeValueSettings Value { get; set; }
    }

    /// <summary>
    /// Arguments of the frame changed event.
    /// </summary>
    public class FrameChangedEventArgs
    {
        public string Border { get; set; }
    }

    /// <summary>
    /// Arguments of the history changed event: the action and whether undo and redo are possible.
    /// </summary>
    public class HistoryChangedEventArgs
    {
        public string Key { get; set; }
        public bool ReDoEnabled { get; set; }
        public bool UnReDoEnabled { get; set; }
    }

    /// <summary>
    /// A toolbar change as the script side reports it.
    /// </summary>
    public class ToolbarUpdatingEventArgs
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public int Index { get; set; }
        public bool Cancel { get; set; }
        public string ToolbarType { get; set; }
        public List<ImageEditorToolbarItemModel> ToolbarItems { get; set; }
    }

    /// <summary>
    /// Arguments of the toolbar updating and updated events; setting Cancel stops the toolbar action.
    /// </summary>
    public class ToolbarEventArgs
    {
        public ToolbarEventArgs()
        {
        }

        public ToolbarEventArgs(bool cancel, string name, object value, int count, List<ImageEditorToolbarItemModel> toolbarItems, ShapeType? toolbarType, int index, string status)
        {
            Cancel = cancel;
            Name = name;
            Value = value;
            Count = count;
            ToolbarItems = toolbarItems;
            ToolbarType = toolbarType;
            Index = index;
            Status = status;
        }

        public bool Cancel { get; set; }
        public string Item { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public int Count { get; set; }
        public List<ImageEditorToolbarItemModel> ToolbarItems { get; set; }
        public ShapeType? ToolbarType { get; set; }
        public int Index { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// The upload settings: which files the editor opens and the name it saves under.
    /// </summary>
    public class ImageEditorUploadSettings
    {
        public string[] AllowedExtensions { get; set; }
        public double MinFileSize { get; set; }
        public double MaxFileSize { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// The text being edited, as the script side sends it with a click.
    /// </summary>
    public class ImageEditorEditableTextSettings
    {
    }

    /// <summary>
    /// The ranges of the finetune sliders; a range left null keeps the slider's default.
    /// </summary>
    public class ImageEditorFinetuneSettings
    {
        public ImageFinetuneValue Brightness { get; set; }
        public ImageFinetuneValue Contrast { get; set; }
        public ImageFinetuneValue Hue { get; set; }
        public ImageFinetuneValue Saturation { get; set; }
        public ImageFinetuneValue Opacity { get; set; }
        public ImageFinetuneValue Blur { get; set; }
        public ImageFinetuneValue Exposure { get; set; }
    }

    /// <summary>
    /// One item of a toolbar dropdown.
    /// </summary>
    public class ImageEditorDropdownItem
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public string IconCss { get; set; }
        public Dictionary<string, object> HtmlAttributes { get; set; }
    }

    /// <summary>The direction of a flip.</summary>
    public enum ImageEditorDirection { Horizontal, Vertical }

    /// <summary>The file type of an exported picture.</summary>
    public enum ImageEditorFileType { PNG, JPEG }

    /// <summary>The head at either end of an arrow.</summary>
    public enum ImageEditorArrowHeadType { None, SolidArrow }

    /// <summary>The shapes the editor draws.</summary>
    public enum ShapeType { Rectangle, Ellipse, Line, Arrow, Path, Text, FreehandDraw, Image }

    /// <summary>The shape a shape change event is about.</summary>
    public enum ImageEditorDrawingShape { Rectangle, Ellipse, Line, Arrow, Path, Text, FreehandDraw, Image }

    /// <summary>The finetunes the editor applies.</summary>
    public enum ImageFinetuneOption { Brightness, Contrast, Hue, Saturation, Opacity, Blur, Exposure }

    /// <summary>The filters the editor applies.</summary>
    public enum ImageFilterOption { Default, Grayscale, Sepia, Invert }

    /// <summary>The filter a filter event is about.</summary>
    public enum ImageEditorFilterType { Default, Grayscale, Sepia, Invert }

    /// <summary>The frames the editor draws around the picture.</summary>
    public enum FrameType { None, Line, Inset }

    /// <summary>The line style of a frame.</summary>
    public enum FrameLineStyle { Solid, Dashed, Dotted }

    /// <summary>The kinds of redaction.</summary>
    public enum RedactType { Blur, Pixelate }
}
