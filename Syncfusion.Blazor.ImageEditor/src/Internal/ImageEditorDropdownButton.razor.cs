#nullable disable
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Inputs;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.ImageEditor.Internal
{
    /// <summary>
    /// This is an internal class used to create dropdown button using the SfDropDown and SfColorPicker component with custom items.
    /// </summary>
    public class ImageEditorDropdownButton : ComponentBase
    {
        /// <summary>
        /// Internally used to get the dropdown button's component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal SfDropDownButton CustomDropdownButton;

        /// <summary>
        /// The id of the colour palette while its popup is open; null while it is closed.
        /// </summary>
        internal string CurrentOpenedPalette;

        /// <summary>
        /// Gets or sets the id of the dropdown button.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the content of the dropdown button.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the icon css class of the dropdown button.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string IconCss { get; set; }

        /// <summary>
        /// Gets or sets the css class of the dropdown button.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string CssClass { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the popup shows a color picker.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsColorPicker { get; set; }

        /// <summary>
        /// Gets or sets the value of the color picker.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the color picker offers the no color option.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool NoColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the color picker shows the mode switcher.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ModeSwitcher { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the color picker shows its buttons.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShowButtons { get; set; }

        /// <summary>
        /// Gets or sets the preset colors of the color picker.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Dictionary<string, string[]> CustomColors { get; set; }

        /// <summary>
        /// Gets or sets the items of the dropdown button.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public List<ImageEditorDropdownItem> Items { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when the dropdown popup opens.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventCallback<OpenCloseMenuEventArgs> DropdownButtonOpenEvent { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when a dropdown item is selected.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventCallback<MenuEventArgs> SelectedEvent { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when the color picker popup opens.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventCallback<OpenCloseMenuEventArgs> ColorPickerOpenEvent { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when the color picker value changes.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventCallback<ColorPickerEventArgs> ValueChangeEvent { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when the color picker mode is switched.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventCallback<ModeSwitchEventArgs> OnModeSwitch { get; set; }

        /// <summary>
        /// Gets or sets the callback invoked when the color picker closes.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventCallback<BeforeOpenCloseEventArgs> OnColorPickerClose { get; set; }

        /// <summary>
        /// Gets or sets the tab index and enables keyboard navigation.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int TabIndex { get; set; } = -1;
        /// <summary>
        /// Gets or sets the mode of color picker.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ColorPickerMode ColorPickerMode { get; set; } = ColorPickerMode.Palette;

        private async Task PaletteOpened(OpenCloseMenuEventArgs args)
        {
            CurrentOpenedPalette = ID;
            await ColorPickerOpenEvent.InvokeAsync(args);
        }

        // A picked colour closes the palette (its handler toggles the button).
        private async Task PaletteValueChanged(ColorPickerEventArgs args)
        {
            CurrentOpenedPalette = null;
            await ValueChangeEvent.InvokeAsync(args);
        }

        private async Task PaletteClosed(BeforeOpenCloseEventArgs args)
        {
            CurrentOpenedPalette = null;
            await OnColorPickerClose.InvokeAsync(args);
        }

        /// <summary>
        /// Renders the dropdown button with either a color picker popup or a list of items.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Color picker mode renders a button whose popup holds an inline color picker. Items
            // and Content are ignored in this branch.
            if (IsColorPicker)
            {
                // Sequence numbers 0 to 20 belong to this branch only. The other branch starts at
                // 21, so the two render trees never share numbers when IsColorPicker toggles.
                builder.OpenComponent<SfDropDownButton>(0);
                builder.AddComponentParameter(1, "IconCss", IconCss);
                builder.AddComponentParameter(2, "CssClass", CssClass);
                // Only this branch passes ID to the button, so the list-mode button gets no id.
                builder.AddComponentParameter(3, "id", ID);
                builder.AddComponentParameter(4, "tabindex", TabIndex);
                // Event hookups are supplied as child content through a DropDownButtonEvents
                // component rather than as direct button parameters.
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(eventsBuilder =>
                {
                    eventsBuilder.OpenComponent<DropDownButtonEvents>(6);
                    // The popup-open event for this mode is ColorPickerOpenEvent, not
                    // DropdownButtonOpenEvent.
                    eventsBuilder.AddComponentParameter(7, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, PaletteOpened));
                    eventsBuilder.CloseComponent();
                }));
                builder.AddAttribute(8, "PopupContent", (RenderFragment)(popupBuilder =>
                {
                    popupBuilder.OpenComponent<SfColorPicker>(9);
                    // Inline makes the picker render directly inside the dropdown popup instead of
                    // opening a popup of its own.
                    popupBuilder.AddComponentParameter(10, "Inline", true);
                    popupBuilder.AddComponentParameter(11, "Mode", ColorPickerMode);
                    popupBuilder.AddComponentParameter(12, "NoColor", NoColor);
                    popupBuilder.AddComponentParameter(13, "ShowButtons", ShowButtons);
                    popupBuilder.AddComponentParameter(14, "ModeSwitcher", ModeSwitcher);
                    // CustomColors is passed to the picker as its PresetColors parameter.
                    popupBuilder.AddComponentParameter(15, "PresetColors", CustomColors);
                    popupBuilder.AddComponentParameter(16, "Value", Value);
                    popupBuilder.AddComponentParameter(17, "ValueChange", EventCallback.Factory.Create<ColorPickerEventArgs>(this, PaletteValueChanged));
                    popupBuilder.AddComponentParameter(18, "OnModeSwitch", EventCallback.Factory.Create<ModeSwitchEventArgs>(this, OnModeSwitch));
                    popupBuilder.AddComponentParameter(19, "OnClose", EventCallback.Factory.Create<BeforeOpenCloseEventArgs>(this, PaletteClosed));
                    popupBuilder.CloseComponent();
                }));
                // The captured reference gives other code access to the button instance, for
                // example to close the popup. It is set only in color picker mode.
                builder.AddComponentReferenceCapture(20, component => CustomDropdownButton = (SfDropDownButton)component);
                builder.CloseComponent();
                // The early return keeps the list-mode button from being rendered as well.
                return;
            }

            builder.OpenComponent<SfDropDownButton>(21);
            builder.AddComponentParameter(22, "Content", Content);
            builder.AddComponentParameter(23, "IconCss", IconCss);
            builder.AddComponentParameter(24, "CssClass", CssClass);
            builder.AddComponentParameter(25, "tabindex", TabIndex);
            // List mode hooks up open and select events, then renders one menu item for each entry
            // in Items.
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<DropDownButtonEvents>(27);
                contentBuilder.AddComponentParameter(28, "Opened", EventCallback.Factory.Create<OpenCloseMenuEventArgs>(this, DropdownButtonOpenEvent));
                contentBuilder.AddComponentParameter(29, "ItemSelected", EventCallback.Factory.Create<MenuEventArgs>(this, SelectedEvent));
                contentBuilder.CloseComponent();
                // Sequence number 30 is never used, so numbering jumps from 29 to 31. The numbers
                // only need to stay fixed and in order, not consecutive.
                contentBuilder.OpenComponent<DropDownMenuItems>(31);
                contentBuilder.AddAttribute(32, "ChildContent", (RenderFragment)(itemsBuilder =>
                {
                    // With null Items the menu renders empty instead of throwing.
                    if (Items != null)
                    {
                        foreach (ImageEditorDropdownItem menuItem in Items)
                        {
                            // Every item uses the same sequence numbers from 33 to 37. The
                            // renderer matches items by their position in the loop, because no
                            // keys are set.
                            itemsBuilder.OpenComponent<DropDownMenuItem>(33);
                            itemsBuilder.AddComponentParameter(34, "Id", menuItem.ID);
                            itemsBuilder.AddComponentParameter(35, "Text", menuItem.Text);
                            itemsBuilder.AddComponentParameter(36, "IconCss", menuItem.IconCss);
                            itemsBuilder.AddComponentParameter(37, "HtmlAttributes", menuItem.HtmlAttributes);
                            itemsBuilder.CloseComponent();
                        }
                    }
                }));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
