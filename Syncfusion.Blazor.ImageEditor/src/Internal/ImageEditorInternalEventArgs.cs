#nullable disable
using System.Collections.Generic;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.ImageEditor.Internal
{
    // The twins of the public event arguments and settings that the component's own EventCallbacks
    // receive, and the click and colour models that the script side sends.

    /// <summary>
    /// A toolbar item click as the script side sends it.
    /// </summary>
    public class ClientClickEventArgs
    {
        public string ItemName { get; set; }
        public bool IsQAT { get; set; }
        public dynamic Content { get; set; } = new Dictionary<string, object>();
        public object TextBox { get; set; }
        public ClientToolbarItem Item { get; set; }
        public bool Cancel { get; set; }
        public string Name { get; set; }
        public MouseEventArgs OriginalEvent { get; set; }
    }

    /// <summary>
    /// The clicked toolbar item as the script side sends it, its enums by name.
    /// </summary>
    public class ClientToolbarItem
    {
        public string Align { get; set; }
        public string CssClass { get; set; }
        public bool Disabled { get; set; }
        public Dictionary<string, object> HtmlAttributes { get; set; }
        public string Id { get; set; }
        public string Overflow { get; set; }
        public string PrefixIcon { get; set; }
        public bool ShowAlwaysInPopup { get; set; }
        public string SuffixIcon { get; set; }
        public string Text { get; set; }
        public string TooltipText { get; set; }
        public string TabIndex { get; set; }
        public string Type { get; set; }
        public bool Visible { get; set; } = true;
        public string Width { get; set; }
    }

    /// <summary>
    /// A toolbar menu item handed to the click handlers.
    /// </summary>
    public class MenuItemModel
    {
        public string Text { get; set; }
        public string IconCss { get; set; }
        public string Id { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// A toolbar item of the quick access toolbar, with its sub-items.
    /// </summary>
    public class ImageEditorToolbarItemModel : Syncfusion.Blazor.ImageEditor.ImageEditorToolbarItemModel
    {
        public new List<ImageEditorToolbarItemModel> Types { get; set; }
    }

    /// <summary>
    /// A click handed to the clicking and clicked handlers.
    /// </summary>
    public class ImageEditorClickEventArgs : Syncfusion.Blazor.ImageEditor.ImageEditorClickEventArgs
    {
    }

    /// <summary>
    /// The colours of a shape: fill, stroke and rectangle colour, and the saved gradients.
    /// </summary>
    public class ColorPickerArgs
    {
        public string FillColor { get; set; }
        public string StrokeColor { get; set; }
        public string RectColor { get; set; }
        public List<SaveColorPickerArgs> Value { get; set; }
    }

    /// <summary>
    /// A saved colour of the colour picker, plain or a gradient in either direction.
    /// </summary>
    public class SaveColorPickerArgs
    {
        public bool IsGradient { get; set; }
        public bool ModeSwitcher { get; set; }
        public GradientProperties Horizontal { get; set; }
        public GradientProperties Vertical { get; set; }
    }

    /// <summary>
    /// A gradient: its type, angle, end points and colour stops.
    /// </summary>
    public class GradientProperties
    {
        public string AngleDirection { get; set; }
        public double Angle { get; set; }
        public double X1 { get; set; }
        public double X2 { get; set; }
        public double Y1 { get; set; }
        public double Y2 { get; set; }
        public string Type { get; set; }
        public ColorStop[] ColorStop { get; set; }
    }

    /// <summary>
    /// A colour stop of a gradient.
    /// </summary>
    public class ColorStop
    {
    }

    /// <summary>
    /// The response of a cloud upload after an export.
    /// </summary>
    public class AzureCloudResponse
    {
    }

    public class ZoomOldValueSettings : ZoomValueSettings
    {
    }

    public class ZoomValueSettings
    {
        public double ZoomFactor { get; set; }
        public ImageEditorPoint ZoomPoint { get; set; }
    }

    public class ZoomEventArgs
    {
        public string Action { get; set; }
        public ZoomOldValueSettings OldValue { get; set; }
        public ZoomValueSettings Value { get; set; }
    }

    public class ZoomedEventArgs : Syncfusion.Blazor.ImageEditor.ZoomedEventArgs
    {
    }

    public class PanValueSettings
    {
        public ImageEditorPoint Offset { get; set; }
    }

    public class PanEventArgs
    {
        public bool IsPreventable { get; set; }
        public PanValueSettings OldValue { get; set; }
        public PanValueSettings Value { get; set; }
    }

    public class RotateValueSettings : Syncfusion.Blazor.ImageEditor.ImageEditorRotateValueSettings
    {
    }

    public class RotateEventArgs : Syncfusion.Blazor.ImageEditor.RotateEventArgs
    {
    }

    public class RotatedEventArgs : Syncfusion.Blazor.ImageEditor.RotatedEventArgs
    {
    }

    public class FlipValueSettings : Syncfusion.Blazor.ImageEditor.ImageEditorFlipValueSettings
    {
    }

    public class FlipEventArgs : Syncfusion.Blazor.ImageEditor.FlipEventArgs
    {
    }

    public class FlippedEventArgs
    {
        public ImageEditorDirection Direction { get; set; }
    }

    public class CropValueSettings : Syncfusion.Blazor.ImageEditor.ImageEditorCropValueSettings
    {
    }

    public class CropEventArgs : Syncfusion.Blazor.ImageEditor.CropEventArgs
    {
    }

    public class CroppedEventArgs : Syncfusion.Blazor.ImageEditor.CroppedEventArgs
    {
    }

    public class ShapeChangeSettings : Syncfusion.Blazor.ImageEditor.ImageEditorShapeChangeValueSettings
    {
    }

    public class ShapeChangeEventArgs : Syncfusion.Blazor.ImageEditor.ShapeChangeEventArgs
    {
    }

    public class ShapeChangedEventArgs : ShapeChangeSettings
    {
    }

    public class SelectionChangeEventArgs : Syncfusion.Blazor.ImageEditor.SelectionChangeEventArgs
    {
    }

    public class QuickAccessToolbarEventArgs
    {
        public List<ImageEditorToolbarItemModel> AddToQuickAccessToolbar { get; set; }
        public string RemoveFromQuickAccessToolbar { get; set; }
        public bool IsInend { get; set; }
        public string QuickAccessToolbarItemType { get; set; }
        public int Index { get; set; }
        public bool IsPreventable { get; set; }
    }

    public class FileOpenEventArgs : Syncfusion.Blazor.ImageEditor.FileOpenEventArgs
    {
    }

    public class SaveEventArgs
    {
        public string FileName { get; set; }
        public bool IsPreventable { get; set; }
        public AzureCloudResponse AzureResponse { get; set; }
    }

    public class ImageFilterEventArgs : Syncfusion.Blazor.ImageEditor.ImageFilterEventArgs
    {
    }

    public class ImageFilteredEventArgs
    {
        public ImageEditorFilterType Type { get; set; }
    }

    public class FinetuneEventArgs : Syncfusion.Blazor.ImageEditor.FinetuneEventArgs
    {
    }

    public class FinetuneValueChangedEventArgs : Syncfusion.Blazor.ImageEditor.FinetuneValueChangedEventArgs
    {
    }

    public class ImageResizeEventArgs : Syncfusion.Blazor.ImageEditor.ImageResizeEventArgs
    {
    }

    public class ImageResizedEventArgs : Syncfusion.Blazor.ImageEditor.ImageResizedEventArgs
    {
    }

    /// <summary>
    /// The values of a frame.
    /// </summary>
    public class FrameChangeValueSettings
    {
        public string Border { get; set; }
        public string Color { get; set; }
        public string GradientColor { get; set; }
        public int? Inset { get; set; }
        public int? Lines { get; set; }
        public int? Offset { get; set; }
        public int? Radius { get; set; }
        public int Size { get; set; }
    }

    public class FrameChangeEventArgs : Syncfusion.Blazor.ImageEditor.FrameChangeEventArgs
    {
    }

    public class FrameChangedEventArgs : Syncfusion.Blazor.ImageEditor.FrameChangedEventArgs
    {
    }

    public class HistoryChangedEventArgs : Syncfusion.Blazor.ImageEditor.HistoryChangedEventArgs
    {
    }
}
