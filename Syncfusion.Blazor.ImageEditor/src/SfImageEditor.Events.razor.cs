using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.ImageEditor.Internal;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using System;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using ChildContent = Microsoft.AspNetCore.Components.RenderFragment;
namespace Syncfusion.Blazor.ImageEditor
{
    #region SfImageEditor
    /// <summary>
    /// The ImageEditor is used to view, edit and save the images. Image can be customized by adding effects like rotation, crop, zoom, flip, and filter options by providing native image options.
    /// </summary>
    public partial class SfImageEditor : SfBaseComponent
    {
        #region Methods
        #region Events Invoking Method

        /// <summary>
        /// Triggers an event based on the specified action and event arguments.
        /// </summary>
        /// <param name="action">The action describing the type of event being triggered. Supported values include: "FinetuneValueChanging", "FinetuneValueChanged", "FrameChanging", "FrameChanged", "ImageFiltering", "ImageFiltered", "ImageResizing", and "ImageResized".</param>
        /// <param name="args">The event arguments
        /// </param>
        /// <returns>The event arguments</returns>
        internal async Task<FinetuneEventArgs> TriggerEvent(string action, FinetuneEventArgs args, FinetuneValueChangedEventArgs finetunedArgs)
        {
            // Only the callback matching the action runs; an action this overload does not know,
            // or one whose callback is not registered, falls through and the arguments come back
            // untouched.
            if (Delegates?.FinetuneValueChanging.HasDelegate == true && action == "FinetuneValueChanging")
            {
                await Delegates.FinetuneValueChanging.InvokeAsync(args);
            }
            else if (Delegates?.FinetuneValueChanged.HasDelegate == true && action == "FinetuneValueChanged")
            {
                await Delegates.FinetuneValueChanged.InvokeAsync(finetunedArgs);
            }
            // The same args instance is returned after the handler has run, so any change the
            // handler made to it, such as a cancel flag, is what the caller reads next. On the
            // "Changed" branch the handler receives finetunedArgs instead, so its edits are not
            // reflected here.
            return args;
        }

        /// <summary>
        /// Triggers an event based on the specified action and event arguments.
        /// </summary>
        /// <param name="action">The action describing the type of event being triggered. Supported values include: "FinetuneValueChanging", "FinetuneValueChanged", "FrameChanging", "FrameChanged", "ImageFiltering", "ImageFiltered", "ImageResizing", and "ImageResized".</param>
        /// <param name="args">The event arguments
        /// </param>
        /// <returns>The event arguments</returns>
        internal async Task<FrameChangeEventArgs> TriggerEvent(string action, FrameChangeEventArgs args, FrameChangedEventArgs FrameChangedArgs)
        {
            if (Delegates?.FrameChanging.HasDelegate == true && action == "FrameChanging")
            {
                await Delegates.FrameChanging.InvokeAsync(args);
            }
            else if (Delegates?.FrameChanged.HasDelegate == true && action == "FrameChanged")
            {
                await Delegates.FrameChanged.InvokeAsync(FrameChangedArgs);
            }
            // As with fine-tune events, only the FrameChanging handler can alter the returned
            // object; FrameChanged edits go to FrameChangedArgs, which is not returned.
            return args;
        }

        /// <summary>
        /// Triggers an event based on the specified action and event arguments.
        /// </summary>
        /// <param name="action">The action describing the type of event being triggered. Supported values include: "FinetuneValueChanging", "FinetuneValueChanged", "FrameChanging", "FrameChanged", "ImageFiltering", "ImageFiltered", "ImageResizing", and "ImageResized".</param>
        /// <param name="args">The event arguments
        /// </param>
        /// <returns>The event arguments</returns>
        internal async Task<ImageFilterEventArgs> TriggerEvent(string action, ImageFilterEventArgs args, ImageFilteredEventArgs filteredArgs)
        {
            if (Delegates?.ImageFiltering.HasDelegate == true && action == "ImageFiltering")
            {
                await Delegates.ImageFiltering.InvokeAsync(args);
            }
            else if (Delegates?.ImageFiltered.HasDelegate == true && action == "ImageFiltered")
            {
                await Delegates.ImageFiltered.InvokeAsync(filteredArgs);
            }
            // Only ImageFiltering handlers act on the returned instance; ImageFiltered receives
            // filteredArgs, which the caller does not get back.
            return args;
        }

        /// <summary>
        /// Triggers an event based on the specified action and event arguments.
        /// </summary>
        /// <param name="action">The action describing the type of event being triggered. Supported values include: "FinetuneValueChanging", "FinetuneValueChanged", "FrameChanging", "FrameChanged", "ImageFiltering", "ImageFiltered", "ImageResizing", and "ImageResized".</param>
        /// <param name="args">The event arguments
        /// </param>
        /// <returns>The event arguments</returns>
        internal async Task<ImageResizeEventArgs> TriggerEvent(string action, ImageResizeEventArgs args, ImageResizedEventArgs resizeArgs)
        {
            if (Delegates?.ImageResizing.HasDelegate == true && action == "ImageResizing")
            {
                await Delegates.ImageResizing.InvokeAsync(args);
            }
            else if (Delegates?.ImageResized.HasDelegate == true && action == "ImageResized")
            {
                await Delegates.ImageResized.InvokeAsync(resizeArgs);
            }
            // Only ImageResizing handlers act on the returned instance; ImageResized receives
            // resizeArgs, which the caller does not get back.
            return args;
        }

        /// <summary>
        /// The event is triggered when the history gets changed in the image. 
        /// </summary>
        internal async Task<HistoryChangedEventArgs> TriggerEvent(HistoryChangedEventArgs args)
        {
            // With no HistoryChanged callback registered, the arguments pass straight through
            // unchanged.
            if (Delegates?.HistoryChanged.HasDelegate == true)
            {
                await Delegates.HistoryChanged.InvokeAsync(args);
            }
            return args;
        }



        /// <summary>
        /// Both pan stages share one argument type, so the action string alone picks OnPanStart or
        /// OnPanEnd; any other value invokes nothing.
        /// </summary>
        internal async Task<PanEventArgs> TriggerEvent(string action, PanEventArgs args)
        {
            if (Delegates?.OnPanStart.HasDelegate == true && action == "OnPanStart")
            {
                await Delegates.OnPanStart.InvokeAsync(args);
            }
            else if (Delegates?.OnPanEnd.HasDelegate == true && action == "OnPanEnd")
            {
                await Delegates.OnPanEnd.InvokeAsync(args);
            }
            return args;
        }


        #endregion
        #region Events
        /// <summary>
        /// Handles toolbar item click events, converting client-side event arguments to server-side Navigations.ClickEventArgs and triggering corresponding event callbacks.
        /// </summary>
        /// <param name="clientArgs">Client-side toolbar item click event arguments containing item details, click state, and original event data.</param>
        /// <param name="isQAT">Indicates whether the click event originated from a Quick Access Toolbar (true) or main toolbar (false).</param>
        private async Task TriggerToolbarItemClicked(ClientClickEventArgs? clientArgs, bool isQAT)
        {
            // A null payload is rejected before the try block, so it surfaces as
            // ArgumentNullException and is not logged by the handler below.
            ArgumentNullException.ThrowIfNull(clientArgs, nameof(clientArgs));
            try
            {
                // Align arrives as text from the browser. Anything other than exactly "Right" or
                // "Left", including null or a different casing, maps to Center.
                ItemAlign align = ItemAlign.Center;

                if (clientArgs.Item.Align == "Right")
                {
                    align = ItemAlign.Right;
                }
                else if (clientArgs.Item.Align == "Left")
                {
                    align = ItemAlign.Left;
                }

                // Overflow values other than exactly "Show" or "Hide" map to None.
                OverflowOption overflow = OverflowOption.None;

                if (clientArgs.Item.Overflow == "Show")
                {
                    overflow = OverflowOption.Show;
                }
                else if (clientArgs.Item.Overflow == "Hide")
                {
                    overflow = OverflowOption.Hide; 
                }

                // Item types other than "Separator", "Spacer" or "Input" are treated as Button, so
                // an unknown type still reaches the handler as a button click.
                ItemType type = ItemType.Button;

                if (clientArgs.Item.Type == "Separator")
                {
                    type = ItemType.Separator;
                }
                else if (clientArgs.Item.Type == "Spacer")
                {
                    type = ItemType.Spacer; 
                }
                else if (clientArgs.Item.Type == "Input")
                {
                    type = ItemType.Input; 
                }

                // Each client field is copied into a fresh ItemModel and ClickEventArgs. Setting
                // Cancel on the handler's args therefore only affects this object and the server
                // side, not clientArgs.
                ClickEventArgs args = new ClickEventArgs()
                {
                    Cancel = clientArgs.Cancel,
                    Item = new ItemModel()
                    {
                        Align = align, 
                        CssClass = clientArgs.Item.CssClass,
                        Disabled = clientArgs.Item.Disabled,
                        HtmlAttributes = clientArgs.Item.HtmlAttributes, 
                        Id = clientArgs.Item.Id,
                        Overflow = overflow,
                        PrefixIcon = clientArgs.Item.PrefixIcon,
                        ShowAlwaysInPopup = clientArgs.Item.ShowAlwaysInPopup,
                        SuffixIcon = clientArgs.Item.SuffixIcon,
                        Text = clientArgs.Item.Text,
                        TooltipText = clientArgs.Item.TooltipText, 
                        TabIndex = clientArgs.Item.TabIndex,
                        Type = type, 
                        Visible = clientArgs.Item.Visible, 
                        Width = clientArgs.Item.Width
                        
                    },
                    Name = clientArgs.Name,
                    OriginalEvent = new Microsoft.AspNetCore.Components.Web.MouseEventArgs()
                    {
                        AltKey = clientArgs.OriginalEvent?.AltKey ?? false,
                        Button = clientArgs.OriginalEvent?.Button ?? 0,
                        Buttons = clientArgs.OriginalEvent?.Buttons ?? 0,
                        ClientX = clientArgs.OriginalEvent?.ClientX ?? 0,
                        ClientY = clientArgs.OriginalEvent?.ClientY ?? 0,
                        CtrlKey = clientArgs.OriginalEvent?.CtrlKey ?? false,
                        Detail = clientArgs.OriginalEvent?.Detail ?? 0,
                        MetaKey = clientArgs.OriginalEvent?.MetaKey ?? false,
                        MovementX = clientArgs.OriginalEvent?.MovementX ?? 0,
                        MovementY = clientArgs.OriginalEvent?.MovementY ?? 0,
                        OffsetX = clientArgs.OriginalEvent?.OffsetX ?? 0,
                        OffsetY = clientArgs.OriginalEvent?.OffsetY ?? 0,
                        PageX = clientArgs.OriginalEvent?.PageX ?? 0,
                        PageY = clientArgs.OriginalEvent?.PageY ?? 0,
                        ScreenX = clientArgs.OriginalEvent?.ScreenX ?? 0,
                        ScreenY = clientArgs.OriginalEvent?.ScreenY ?? 0,
                        ShiftKey = clientArgs.OriginalEvent?.ShiftKey ?? false,
                        Type = clientArgs.OriginalEvent?.Type ?? "click"
                    }
                };

                // The quick access toolbar and the main toolbar have separate callbacks. A click
                // goes to exactly one of them, and nothing is invoked if that callback is
                // unregistered.
                if (isQAT)
                {
                    if (Delegates?.QuickAccessToolbarClicked.HasDelegate == true)
                    {

                        await Delegates.QuickAccessToolbarClicked.InvokeAsync(args);
                    }
                }
                else
                {
                    if (Delegates?.ToolbarItemClicked.HasDelegate == true)
                    {
                        await Delegates.ToolbarItemClicked.InvokeAsync(args);
                    }
                }
            }

            catch (Exception ex)
            {
                // The message is written to the console and the exception is rethrown with its
                // original stack, so the caller still sees the failure.
                Console.WriteLine($"Error in OnToolbarItemClicked: {ex.Message}");
                throw;
            }
        }

        /// <summary>
        /// Handles the toolbar updating event from the image editor, constructs toolbar event arguments from the provided toolbar item model, and invokes the registered toolbar updating event callback.
        /// </summary>
        /// <param name="toolbarArgs">The toolbar item model containing the toolbar updating event arguments, including cancellation state and toolbar items.</param>
        private async Task<ToolbarEventArgs?> TriggerToolbarUpdating(ToolbarUpdatingEventArgs? toolbarArgs)
        {
            // A null payload throws here before any callback is invoked.
            ArgumentNullException.ThrowIfNull(toolbarArgs, nameof(toolbarArgs));

            ToolbarEventArgs? toolbarEventArgs = new ToolbarEventArgs()
            {
                Cancel = toolbarArgs.Cancel,
                ToolbarType = GetShapeType(toolbarArgs.ToolbarType),
                ToolbarItems = toolbarArgs.ToolbarItems?.Select(item => new ImageEditorToolbarItemModel { Name = item.Name }).ToList()
            };

            if (Delegates?.ToolbarUpdating.HasDelegate == true)
            {
                await Delegates.ToolbarUpdating.InvokeAsync(toolbarEventArgs);
            }
            // The same instance handed to ToolbarUpdating is returned, so the caller can read the
            // handler's Cancel and ToolbarItems edits.
            return toolbarEventArgs;
        }
        #endregion
        #endregion


    }
    #endregion
}
