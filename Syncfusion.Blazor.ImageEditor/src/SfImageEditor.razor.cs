/*
 * Handles dialog and toolbar UI state for the image editor in two directions. Button and menu
 * handlers flip visibility flags and call the JavaScript side through InvokeMethod, keyed by
 * dataId. JSInvokable methods let the script push state back, such as the chosen save quality,
 * toolbar updates and dropdown titles for pen, crop, shapes, annotations and frames. Opening the
 * save dialog is a two-step sequence: OnSaveDialogOpen hides the save canvas and reads the file
 * name and type, then AfterSaveDialogOpen shows the canvas and asks the script to render it.
 */
#nullable disable

namespace Syncfusion.Blazor.ImageEditor
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor;
    using Syncfusion.Blazor.ImageEditor.Internal;
    using Syncfusion.Blazor.Inputs;
    using Syncfusion.Blazor.SplitButtons;
    using System.Globalization;

    public partial class SfImageEditor : SfBaseComponent
    {
        private void UnSupportedCancelClicked()
        {
            this.isUnSupportedDialogVisible = false;
        }

        private void SaveCloseClicked()
        {
            this.isSaveDialogVisible = false;
        }

        private async Task SaveDownloadClicked()
        {
            this.isSaveDialogVisible = false;
            // Uses the SaveType and SaveFileName read when the dialog opened, unless
            // UpdateUIElement or OnSaveSelected has changed them since.
            await base.InvokeMethod("sfBlazor.ImageEditor.save", this.dataId, this.SaveType, this.SaveFileName, null);
        }

        private void SaveCustomClick()
        {
            // Each click toggles custom quality. Only when switching it on does the slider take
            // the current preset: Good gives 0.8, Great gives 0.9, anything else gives 1. For
            // example, after OnSaveQualityClick("Great") the slider starts at 0.9. Switching it
            // off leaves SaveSliderValue unchanged.
            this.isCustomQuality = !this.isCustomQuality;
            if (this.isCustomQuality)
            {
                this.SaveSliderValue = this.goodSelected ? 0.8 : this.greatSelected ? 0.9 : this.highestSelected ? 1 : 1;
            }
        }

        private async Task SaveSliderCreated()
        {
            await base.InvokeMethod("sfBlazor.ImageEditor.saveSliderCreated", this.dataId);
        }

        private async Task OnSaveDialogOpen()
        {
            // The save canvas stays hidden until AfterSaveDialogOpen clears this flag.
            this.hideSaveCanvas = true;

            // Getting the image name and file type from JS
            var eleDetails = await base.InvokeMethod<string[]>("sfBlazor.ImageEditor.getImageFile", false, this.dataId);
            // Every open resets the quality preset to highest, discarding any earlier Good or
            // Great choice.
            this.goodSelected = false;
            this.greatSelected = false;
            this.highestSelected = true;

            // The first element is the file name and the second the file type, upper-cased with
            // the current culture, so "png" becomes "PNG". If the result is null or empty, the
            // previous name and type are kept.
            if (eleDetails != null && eleDetails.Length > 0)
            {
                this.SaveFileName = eleDetails[0];
                this.SaveType = eleDetails[1].ToUpper(CultureInfo.CurrentCulture);
            }
        }

        private async Task AfterSaveDialogOpen()
        {
            this.hideSaveCanvas = false;

            // Rendering save-canvas
            await base.InvokeMethod("sfBlazor.ImageEditor.saveDialogOpen", this.dataId);
        }

        private void CancelClicked()
        {
            this.isDialogVisible = false;
        }

        private void OkClicked()
        {
            this.isDialogVisible = false;
            this.isDialogOkBtnClicked = true;
        }

        private async Task DialogClosed()
        {
            // The Ok flag set by OkClicked tells the script which button closed the dialog. It is
            // reset afterwards, so the next close reports the close button unless Ok is pressed
            // again.
            string btnClicked = this.isDialogOkBtnClicked ? "dlgBtnClick" : "dlgCloseBtnClick";
            await base.InvokeMethod("sfBlazor.ImageEditor.updateDialog", this.dataId, btnClicked);
            this.isDialogVisible = false;
            this.isDialogOkBtnClicked = false;
        }

        private async Task OnSaveSelected(MenuEventArgs args)
        {
            // The script save runs first, with the menu item text as the format. SaveType is only
            // updated after that call completes.
            await base.InvokeMethod("sfBlazor.ImageEditor.save", this.dataId, args.Item.Text);
            this.SaveType = args.Item.Text;
        }

        /// <summary>
        /// Save quality JsInvokable method.
        /// </summary>
        /// <param name="quality">Quality option from JS side.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void OnSaveQualityClick(string quality)
        {
            // The three flags are kept mutually exclusive. Any value other than "Good" or "Great",
            // including null, selects the highest preset.
            if (quality == "Good")
            {
                this.goodSelected = true;
                this.greatSelected = false;
                this.highestSelected = false;
            }
            else if (quality == "Great")
            {
                this.goodSelected = false;
                this.greatSelected = true;
                this.highestSelected = false;
            }
            else
            {
                this.goodSelected = false;
                this.greatSelected = false;
                this.highestSelected = true;
            }
        }

        /// <summary>
        /// Toolbar updating JsInvokable method.
        /// </summary>
        /// <param name="toolbarArgs">Toolbar Internal Arguments JS side.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task<ToolbarEventArgs> OnToolbarUpdating(ToolbarUpdatingEventArgs toolbarArgs)
        {
            // Builds the event arguments from the name, value and index sent by the script. It
            // then awaits the ToolbarUpdating callback so user handlers can change the arguments.
            // The same instance is returned, which carries any changes back to the caller.
            var args = new ToolbarEventArgs(false, toolbarArgs.Name, toolbarArgs.Value, 0, null, null, toolbarArgs.Index, "Initialized");
            await this.ToolbarUpdating.InvokeAsync(args);
            return args;
        }

        /// <summary>
        /// Update dropdown title of pen, save, and crop.
        /// </summary>
        /// <param name="type">Type of the element.</param>
        /// <param name="text">Text content of the element.</param>
        /// <param name="iconCss">Icon css of the element.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateUIElement(string type, string text, string iconCss)
        {
            // Keeps the previous type so the component re-renders only when switching to or from
            // JPEG. For example, PNG to JPEG re-renders, while PNG to SVG only updates SaveType
            // here.
            var TempSaveType = this.SaveType;
            if (type == "save")
            {
                this.SaveType = text;
                if ((text == "JPEG") || (TempSaveType == "JPEG"))
                {
                    this.StateHasChanged();
                }
            }
            else if (type == "crop")
            {
                // The crop dropdown keeps both its title and its icon. A type other than save,
                // crop or pen changes nothing.
                this.cropSelectionContent = text;
                this.cropSelectionIcon = iconCss;
            }
            else if (type == "pen")
            {
                this.penStrokeContent = text;
            }
        }

        /// <summary>
        /// Update dropdown title of annotation dropdown.
        /// </summary>
        /// <param name="type">Type of dropdown element.</param>
        /// <param name="icon">icon css of default value.</param>
        /// <param name="annotationValues">Property values of annotations.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AnnotationUIUpdate(string type, string icon, List<string> annotationValues)
        {
            // The icon is always updated, whatever the type.
            this.annotationIcon = icon;
            if (type == "arrow")
            {
                // Selecting an arrow resets both arrow titles to localized defaults. The literals
                // are used when Localizer is null or returns null.
                this.arrowStartContent = Localizer?.GetText("ImageEditor_ArrowStartContent") ?? "None";
                this.arrowEndContent = Localizer?.GetText("ImageEditor_ArrowEndContent") ?? "Arrow Solid";
            }

            if (annotationValues != null)
            {
                // Reads the first seven entries positionally and passes fixed values for the
                // remaining parameters. A null list leaves the colour values untouched.
                this.UpdateColorValue(
                    annotationValues[0], annotationValues[1], annotationValues[2], annotationValues[3], annotationValues[4], annotationValues[5], annotationValues[6], -1, false, null);
            }
        }

        /// <summary>
        /// Update dropdown title of shape/text dropdown.
        /// </summary>
        /// <param name="type">Type of shape/text element.</param>
        /// <param name="text">Text content of the element.</param>
        /// <param name="variant">Variant of selected element.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ShapeUIUpdate(string type, string text, string variant)
        {
            // Routes the text to one dropdown title by type. The variant is only consulted for
            // "width" and "arrow", and unrecognized types are ignored.
            if (type == "radius")
            {
                this.rectRadiusContent = text;
            }
            else if (type == "width")
            {
                // The "noShape" variant has its own stroke title, separate from the shape stroke
                // title.
                if (variant == "noShape")
                {
                    this.noShapeStrokeContent = text;
                }
                else
                {
                    this.shapeStrokeContent = text;
                }
            }
            else if (type == "arrow")
            {
                // Any variant other than "startArrow" updates the end-arrow title.
                if (variant == "startArrow")
                {
                    this.arrowStartContent = text;
                }
                else
                {
                    this.arrowEndContent = text;
                }
            }
            else if (type == "fontFamily")
            {
                this.fontFamilyContent = text;
            }
            else if (type == "fontSize")
            {
                this.fontSizeContent = text;
            }
        }

        /// <summary>
        ///  Update dropdown title of frame dropdown.
        /// </summary>
        /// <param name="type">Type of shape element.</param>
        /// <param name="text">Text content of the selected frame element.</param>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FrameDropdownUIUpdate(string type, string text)
        {
            // Each frame property maps to its own title field, and an unknown type leaves all of
            // them unchanged.
            if (type == "size")
            {
                this.frameSizeContent = text;
            }
            else if (type == "inset")
            {
                this.frameInsetContent = text;
            }
            else if (type == "offset")
            {
                this.frameOffsetContent = text;
            }
            else if (type == "radius")
            {
                this.frameRadiusContent = text;
            }
            else if (type == "amount")
            {
                this.frameAmountContent = text;
            }
            else if (type == "border")
            {
                this.frameBorderContent = text;
            }
        }
    }
}
