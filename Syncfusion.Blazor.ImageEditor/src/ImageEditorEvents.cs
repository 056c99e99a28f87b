#nullable disable
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.ImageEditor
{
    /// <summary>
    /// The image editor's events, set as a child of the editor; it hands its callbacks to the editor it sits in.
    /// </summary>
    public class ImageEditorEvents : ComponentBase
    {
        /// <summary>
        /// Filled from the enclosing editor's cascading value; outside an editor it stays null and
        /// no callback is handed over.
        /// </summary>
        [CascadingParameter]
        internal SfImageEditor Parent { get; set; }

        [Parameter] public EventCallback<ClickEventArgs> ToolbarItemClicked { get; set; }
        [Parameter] public EventCallback<ClickEventArgs> QuickAccessToolbarClicked { get; set; }
        [Parameter] public EventCallback<QuickAccessToolbarEventArgs> QuickAccessToolbarOpening { get; set; }
        [Parameter] public EventCallback ToolbarCreated { get; set; }
        [Parameter] public EventCallback<ToolbarEventArgs> ToolbarUpdating { get; set; }
        [Parameter] public EventCallback<ToolbarEventArgs> ToolbarUpdated { get; set; }
        [Parameter] public EventCallback<ZoomEventArgs> Zooming { get; set; }
        [Parameter] public EventCallback<ZoomedEventArgs> Zoomed { get; set; }
        [Parameter] public EventCallback<RotateEventArgs> Rotating { get; set; }
        [Parameter] public EventCallback<RotatedEventArgs> Rotated { get; set; }
        [Parameter] public EventCallback<ShapeChangeEventArgs> ShapeChanging { get; set; }
        [Parameter] public EventCallback<ShapeChangedEventArgs> ShapeChanged { get; set; }
        /// <summary>
        /// Resize and drag start and end reuse the shape change arguments of ShapeChanging.
        /// </summary>
        [Parameter] public EventCallback<ShapeChangeEventArgs> OnShapeResizeStart { get; set; }
        [Parameter] public EventCallback<ShapeChangeEventArgs> OnShapeResizeEnd { get; set; }
        [Parameter] public EventCallback<ShapeChangeEventArgs> OnShapeDragStart { get; set; }
        [Parameter] public EventCallback<ShapeChangeEventArgs> OnShapeDragEnd { get; set; }
        [Parameter] public EventCallback<SelectionChangeEventArgs> OnSelectionResizeStart { get; set; }
        [Parameter] public EventCallback<SelectionChangeEventArgs> OnSelectionResizeEnd { get; set; }
        [Parameter] public EventCallback<PanEventArgs> OnPanStart { get; set; }
        [Parameter] public EventCallback<PanEventArgs> OnPanEnd { get; set; }
        [Parameter] public EventCallback<FinetuneEventArgs> FinetuneValueChanging { get; set; }
        [Parameter] public EventCallback<FinetuneValueChangedEventArgs> FinetuneValueChanged { get; set; }
        [Parameter] public EventCallback<FrameChangeEventArgs> FrameChanging { get; set; }
        [Parameter] public EventCallback<FrameChangedEventArgs> FrameChanged { get; set; }
        [Parameter] public EventCallback<ImageFilterEventArgs> ImageFiltering { get; set; }
        [Parameter] public EventCallback<ImageFilteredEventArgs> ImageFiltered { get; set; }
        [Parameter] public EventCallback<ImageResizeEventArgs> ImageResizing { get; set; }
        [Parameter] public EventCallback<ImageResizedEventArgs> ImageResized { get; set; }
        [Parameter] public EventCallback<HistoryChangedEventArgs> HistoryChanged { get; set; }
        /// <summary>
        /// Plain EventCallback: these handlers get no arguments.
        /// </summary>
        [Parameter] public EventCallback ClickOpenButton { get; set; }
        [Parameter] public EventCallback ClickSaveButton { get; set; }

        /// <summary>
        /// Runs on every parameter update, so the editor keeps this instance with its current
        /// callbacks; a second events child in one editor replaces the first.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (Parent != null)
                Parent.Delegates = this;
        }
    }
}
