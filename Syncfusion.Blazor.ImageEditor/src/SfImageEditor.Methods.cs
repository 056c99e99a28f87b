using System;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.ImageEditor
{
    /// <summary>
    /// The ImageEditor component enables you to edit images offering operations such as cropping, resizing, rotating, and annotations.
    /// It also supports the addition and management of annotations, with options for undo, redo, and resetting changes.
    /// </summary>
    public partial class SfImageEditor : SfBaseComponent
    {
        /// <summary>
        /// Triggers to draw arrow.
        /// </summary>
        /// <param name="startX">Defines the X1 point value.</param>
        /// <param name="startY">Defines the Y1 point value.</param>
        /// <param name="endX">Defines the X2 point value.</param>
        /// <param name="endY">Defines the Y2 point value.</param>
        /// <param name="strokeWidth">Specifies the stroke width of the arrow.</param>
        /// <param name="strokeColor">Specifies the color code for the arrow stroke color.</param>
        /// <param name="arrowStart">Specifies the arrow start type.</param>
        /// <param name="arrowEnd">Specifies the arrow end type.</param>
        /// <param name="isSelected">Specifies the arrow needs to be selected or not.</param>
        public async Task<bool> DrawArrowAsync(double startX = -1, double startY = -1, double endX = -1, double endY = -1, double strokeWidth = -1, string strokeColor = "", ImageEditorArrowHeadType arrowStart = ImageEditorArrowHeadType.None, ImageEditorArrowHeadType arrowEnd = ImageEditorArrowHeadType.SolidArrow, bool isSelected = false)
        {
            // Each coordinate is copied into a nullable so the -1 default can be sent as null
            // rather than as a real value. A caller therefore cannot place an arrow endpoint at
            // exactly -1. Any other negative number, such as -0.5 or -2, is passed through
            // unchanged.
            double? arrowStartX = startX;
            double? arrowStartY = startY;
            double? arrowEndX = endX;
            double? arrowEndY = endY;
            double? arrowStrokeWidth = strokeWidth;
            // The comparison is exact equality on a double, so only the literal -1 becomes null. A
            // computed value like -1.0000001 is sent as a coordinate. Each of the four points is
            // checked on its own, so a call can supply some points and leave the others null.
            if (startX == -1)
                arrowStartX = null;
            if (startY == -1)
                arrowStartY = null;
            if (endX == -1)
                arrowEndX = null;
            if (endY == -1)
                arrowEndY = null;
            if (strokeWidth == -1)
                arrowStrokeWidth = null;
            // Both empty strokeColor and null numbers are handed to the script side unchanged. The
            // shown code gives empty strings no special treatment. The arrow head types are always
            // sent, with None at the start and SolidArrow at the end by default.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawArrow", false, dataId, arrowStartX, arrowStartY, arrowEndX, arrowEndY, arrowStrokeWidth, strokeColor, arrowStart, arrowEnd, isSelected);
        }

        /// <summary>
        /// Triggers to draw path.
        /// </summary>
        /// <param name="points">Defines the points of image editor.</param>
        /// <param name="strokeWidth">Specifies the stroke width of the path.</param>
        /// <param name="strokeColor">Specifies the color code for path stroke color.</param>
        /// <param name="isSelected">Specifies the path needs to be selected or not.</param>
        public async Task<bool> DrawPathAsync(ImageEditorPoint[] points, double strokeWidth = -1, string strokeColor = "", bool isSelected = false)
        {
            // Only the stroke width uses the -1 sentinel here. The points array is passed as
            // given, including when it is null or empty.
            double? pathStrokeWidth = strokeWidth;
            if (strokeWidth == -1)
                pathStrokeWidth = null;
            // The returned bool is whatever the script call reports. This method does not check
            // the point count itself.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawPath", false, dataId, points, pathStrokeWidth, strokeColor, isSelected);
        }

        /// <summary>
        /// Triggers to draw line.
        /// </summary>
        /// <param name="startX">Specifies the X1 point value.</param>
        /// <param name="startY">Specifies the Y1 point value.</param>
        /// <param name="endX">Specifies the X2 point value.</param>
        /// <param name="endY">Specifies the Y2 point value.</param>
        /// <param name="strokeWidth">Specifies the stroke width of the line.</param>
        /// <param name="strokeColor">Specifies the color code for the line stroke color.</param>
        /// <param name="isSelected">Specifies the line needs to be selected or not.</param>
        public async Task<bool> DrawLineAsync(double startX = -1, double startY = -1, double endX = -1, double endY = -1, double strokeWidth = -1, string strokeColor = "", bool isSelected = false)
        {
            // The line uses the same -1 to null mapping as DrawArrowAsync, for the same reason. A
            // caller cannot draw from the coordinate -1, and omitted values arrive as null.
            double? lineStartX = startX;
            double? lineStartY = startY;
            double? lineEndX = endX;
            double? lineEndY = endY;
            double? lineStrokeWidth = strokeWidth;
            if (startX == -1)
                lineStartX = null;
            if (startY == -1)
                lineStartY = null;
            if (endX == -1)
                lineEndX = null;
            if (endY == -1)
                lineEndY = null;
            if (strokeWidth == -1)
                lineStrokeWidth = null;
            // Unlike DrawArrowAsync, no arrow head arguments are sent. The argument order after
            // the coordinates is stroke width, color, then selection.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawLine", false, dataId, lineStartX, lineStartY, lineEndX, lineEndY, lineStrokeWidth, strokeColor, isSelected);
        }

        /// <summary>
        /// Triggers to draw rectangle.
        /// </summary>
        /// <param name="x">Specifies the X1 point value.</param>
        /// <param name="y">Specifies the Y1 point value.</param>
        /// <param name="width">Specifies the width of the rectangle.</param>
        /// <param name="height">Specifies the height of the rectangle.</param>
        /// <param name="strokeWidth">Specifies the stroke width of the rectangle.</param>
        /// <param name="strokeColor">Specifies the color code for the rectangle stroke color.</param>
        /// <param name="fillColor">Specifies the color code for the rectangle fill color.</param>
        /// <param name="degree">Specifies the angle in degree to rotate the rectangle.</param>
        /// <param name="isSelected">Specifies the rectangle needs to be selected or not.</param>
        /// <param name="borderRadius">Specifies the radius of the rectangle border.</param>
        public async Task<bool> DrawRectangleAsync(double x = -1, double y = -1, int width = -1, int height = -1, int strokeWidth = -1, string strokeColor = "", string fillColor = "", double degree = -1, bool isSelected = false, double borderRadius = -1)
        {
            // Width, height and stroke width are ints, while position, degree and radius are
            // doubles. Their -1 checks therefore compare different numeric types against the same
            // sentinel.
            double? rectangleX = x;
            double? rectangleY = y;
            int? rectangleWidth = width;
            int? rectangleHeight = height;
            int? rectangleStrokeWidth = strokeWidth;
            double? rectangleDegree = degree;
            double? rectangleBorderRadius = borderRadius;
            // Each check is independent, so their order does not matter. Here the borderRadius
            // check sits between width and height without changing the result.
            if (x == -1)
                rectangleX = null;
            if (y == -1)
                rectangleY = null;
            if (width == -1)
                rectangleWidth = null;
            if (borderRadius == -1)
                rectangleBorderRadius = null;
            if (height == -1)
                rectangleHeight = null;
            if (strokeWidth == -1)
                rectangleStrokeWidth = null;
            // A rotation of exactly -1 degree cannot be requested, because it becomes null. A
            // caller wanting that angle could pass 359 instead.
            if (degree == -1)
                rectangleDegree = null;
            // The argument order must match the script function's parameter list exactly.
            // fillColor comes after strokeColor, and borderRadius comes last after isSelected.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawRectangle", false, dataId, rectangleX, rectangleY, rectangleWidth, rectangleHeight, rectangleStrokeWidth, strokeColor, fillColor, rectangleDegree, isSelected, rectangleBorderRadius);
        }

        /// <summary>
        /// Triggers to draw text.
        /// </summary>
        /// <param name="x">Specifies the X1 point value.</param>
        /// <param name="y">Specifies the Y1 point value.</param>
        /// <param name="text">Specifies the text to be drawn.</param>
        /// <param name="fontFamily">Specifies the font family for the text.</param>
        /// <param name="fontSize">Specifies the font size for the text.</param>
        /// <param name="bold">Specifies the text needs to be bold or not.</param>
        /// <param name="italic">Specifies the text needs to be italic or not.</param>
        /// <param name="color">Specifies the color code for the text.</param>
        /// <param name="isSelected">Specifies the text needs to be selected or not.</param>
        /// <param name="degree">Specifies the angle in degree to rotate the text.</param>
        /// <param name="fillColor">Specifies the color code for the text background color.</param>
        /// <param name="strokeColor">Specifies the color code for the text stroke color.</param>
        /// <param name="strokeWidth">Specifies the stroke width of the text.</param>
        /// <param name="underline">Specifies the text needs to be underlined or not.</param>
        /// <param name="strikethrough">Specifies the text needs to be striked through or not.</param>
        public async Task<bool> DrawTextAsync(double x = -1, double y = -1, string text = "", string fontFamily = "", int fontSize = -1, bool bold = false, bool italic = false, string color = "", bool isSelected = false, int degree = -1, string fillColor = "", string strokeColor = "", int strokeWidth = -1,  bool underline = false, bool strikethrough = false)
        {
            // Position, font size, degree and stroke width use the -1 to null mapping. The bool style flags and
            // the string values are always sent as given.
            double? textX = x;
            double? textY = y;
            int? textFontSize = fontSize;
            int? textDegree = degree;
            int? textStrokeWidth = strokeWidth;
            if (x == -1)
                textX = null;
            if (y == -1)
                textY = null;
            if (fontSize == -1)
                textFontSize = null;
            // A degree of exactly -1 is turned into null, so the same one-degree gap applies as
            // for rectangles.
            if (degree == -1)
                textDegree = null;
            if (strokeWidth == -1)
                textStrokeWidth = null;
            // textStrokeWidth is sent as it stands after the checks above. The arguments follow
            // the script's parameter order, and underline and strikethrough come last.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawText", false, dataId, textX, textY, text, fontFamily, textFontSize, bold, italic, color, isSelected, textDegree, fillColor, strokeColor, textStrokeWidth, underline, strikethrough);
        }

        /// <summary>
        /// Triggers to select the shape based on given shape identifier.
        /// </summary>
        /// <param name="shapeId">Specifies that the shape should be selected based on it identifier.</param>
        public async Task<bool> SelectShapeAsync(string shapeId)
        {
            // The bool reports what the script side returns for the given id. An unknown or null
            // id is passed through without a check here.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.selectShape", false, dataId, shapeId);
        }

        /// <summary>
        /// Triggers to delete the shape based on the given shape identifier.
        /// </summary>
        /// <param name="shapeId">Specifies that the shape should be deleted based on its identifier.</param>
        public async Task DeleteShapeAsync(string shapeId)
        {
            // There is no return value, so the caller cannot tell from this call whether a shape
            // with that id existed.
            await InvokeMethod("sfBlazor.ImageEditor.deleteShape", dataId, shapeId);
        }

        /// <summary>
        /// Triggers to get all the shapes in the image.
        /// </summary>
        public async Task<ShapeSettings[]> GetShapesAsync()
        {
            // The result is deserialized from the script's return into ShapeSettings objects.
            // Whether an empty canvas yields an empty array or null depends on the script result.
            return await InvokeMethod<ShapeSettings[]>("sfBlazor.ImageEditor.getShapeSettings", false, dataId);
        }

        /// <summary>
        /// Triggers to apply a brightness, hue, and saturation to the image.
        /// </summary>
        /// <param name="finetuneOption"> Specify the type of finetune that needs to be applied.</param>
        /// <param name="value">Specify the value of the finetune.</param>
        public async Task FinetuneImageAsync(ImageFinetuneOption finetuneOption, int value)
        {
            // The value is sent as an int without range clamping here. Any range limit is applied
            // on the script side, if at all.
            await InvokeMethod("sfBlazor.ImageEditor.finetuneImage", dataId, finetuneOption, value);
        }

        /// <summary>
        /// Triggers to apply a filter to the image.
        /// </summary>
        /// <param name="imageFilterOption">Specify the type of image-filter that needs to be applied.</param>
        public async Task ApplyImageFilterAsync(ImageFilterOption imageFilterOption)
        {
            await InvokeMethod("sfBlazor.ImageEditor.applyImageFilter", dataId, imageFilterOption);
        }

        /// <summary>
        /// Triggers the undo action.
        /// </summary>
        public async Task UndoAsync()
        {
            await InvokeMethod("sfBlazor.ImageEditor.undo", dataId);
        }

        /// <summary>
        /// Triggers the redo action.
        /// </summary>
        public async Task RedoAsync()
        {
            await InvokeMethod("sfBlazor.ImageEditor.redo", dataId);
        }

        /// <summary>
        /// Returns the current image height and width.
        /// </summary>
        public async Task<ImageDimension> GetImageDimensionAsync()
        {
            // The dimensions come from the script side at call time. They reflect the current
            // edited state, not the state when the image was loaded.
            return await InvokeMethod<ImageDimension>("sfBlazor.ImageEditor.getImageDimension", false, dataId);
        }

        /// <summary>
        /// Triggers to draw the image.
        /// </summary>
        /// <param name="data">Specifies the data url of the image.</param>
        /// <param name="x">Specifies the X1 point value.</param>
        /// <param name="y">Specifies the Y1 point value.</param>
        /// <param name="width">Specifies the width of the image.</param>
        /// <param name="height">Specifies the height of the image.</param>
        /// <param name="isAspectRatio">Specifies whether to maintain the aspect ratio of the image.</param>
        /// <param name="degree">Specifies the rotation degree of the image.</param>
        /// <param name="opacity">Specifies the opacity of the image.</param>
        /// <param name="isSelected">Specifies the image needs to be selected or not.</param>
        public async Task<bool> DrawImageAsync(string data, double x = -1, double y = -1, int width = -1, int height = -1, bool isAspectRatio = true, double degree = -1, double opacity = -1, bool isSelected = false)
        {
            // Opacity and degree use -1 as "not given". An opacity of exactly -1 therefore becomes
            // null, while other out-of-range numbers are passed through.
            double? imageX = x;
            double? imageY = y;
            int? imageWidth = width;
            int? imageHeight = height;
            double? imageDegree = degree;
            double? imageOpacity = opacity;
            if (x == -1)
                imageX = null;
            if (y == -1)
                imageY = null;
            if (width == -1)
                imageWidth = null;
            if (height == -1)
                imageHeight = null;
            if (degree == -1)
                imageDegree = null;
            if (opacity == -1)
                imageOpacity = null;
            // isAspectRatio defaults to true and is always sent. When only a width or only a
            // height is supplied, the other side is null for the script to derive.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawImage", false, dataId, data, imageX, imageY, imageWidth, imageHeight, isAspectRatio, imageDegree, imageOpacity, isSelected);
        }

        /// <summary>
        /// Triggers to resize the image.
        /// </summary>
        /// <param name="width">Specifies the desired width.</param>
        /// <param name="height">Specifies the desired height.</param>
        /// <param name="isAspectRatio">Specifies whether to maintain the aspect ratio.</param>
        public async Task<bool> ImageResizeAsync(int width = -1, int height = -1, bool isAspectRatio = true)
        {
            // Either side can be omitted with -1. For example, ImageResizeAsync(800) sends width
            // 800, a null height, and aspect ratio true.
            int? resizeWidth = width;
            int? resizeHeight = height;
            if (width == -1)
                resizeWidth = null;
            if (height == -1)
                resizeHeight = null;
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.imageResize", false, dataId, resizeWidth, resizeHeight, isAspectRatio);
        }

        /// <summary>
        /// Triggers to draw the given frame type.
        /// </summary>
        /// <param name="frameType">Specify the type of frame to be added.</param>
        /// <param name="color">Specify the color of the frame.</param>
        /// <param name="gradientColor">Specify the gradient color of the frame.</param>
        /// <param name="size">Specify the height and width of the frame.</param>
        /// <param name="inset">Specify the inset of the frame.</param>
        /// <param name="offset">Specify the offset of the frame.</param>
        /// <param name="borderRadius">Specify the radius of the frame border.</param>
        /// <param name="frameLineStyle">Specify the line style to be use when drawing frame.</param>
        /// <param name="lineCount">Specify the line count to be use when drawing line frame.</param>
        public async Task<bool> DrawFrameAsync(FrameType frameType, string color = "#fff", string gradientColor = "", int size = 20, int inset = -1, int offset = -1, int borderRadius = -1, FrameLineStyle frameLineStyle = FrameLineStyle.Solid, int lineCount = -1)
        {
            // Only inset, offset, borderRadius and lineCount use the -1 sentinel. The size
            // parameter defaults to 20 and color to "#fff", and both are always sent as real
            // values.
            int? frameInset = inset;
            int? frameOffset = offset;
            int? frameBorderRadius = borderRadius;
            int? frameLineCount = lineCount;
            if (inset == -1)
                frameInset = null;
            if (offset == -1)
                frameOffset = null;
            if (borderRadius == -1)
                frameBorderRadius = null;
            if (lineCount == -1)
                frameLineCount = null;
            // frameLineStyle is always sent, even for frame types that do not draw lines.
            // lineCount is null unless it is given.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawFrame", false, dataId, frameType, color, gradientColor, size, frameInset, frameOffset, frameBorderRadius, frameLineStyle, frameLineCount);
        }

        /// <summary>
        /// Triggers to straighten the image.
        /// </summary>
        /// <param name="degree">Specifies the straighten degree.</param>
        public async Task<bool> StraightenImageAsync(int degree)
        {
            // The degree goes through without a range check in this method.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.straightenImage", false, dataId, degree);
        }

        /// <summary>
        /// Refreshes the component.
        /// </summary>
        public async Task RefreshAsync()
        {
            await InvokeMethod("sfBlazor.ImageEditor.refresh", dataId);
        }

        /// <summary>
        /// Triggers to update the existing shape settings.
        /// </summary>
        /// <param name="settings">Specifies the settings to be updated.</param>
        /// <param name="isSelected">Specifies whether the shape is selected or not.</param>
        public async Task<bool> UpdateShapeAsync(ShapeSettings settings, bool isSelected = false)
        {
            // The settings object is serialized as a whole. Every property it holds is sent,
            // including ones the caller did not mean to change.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.updateShape", false, dataId, settings, isSelected);
        }

        /// <summary>
        /// Triggers to get the cloned shape from the given id.
        /// </summary>
        /// <param name="shapeId">Specifies the id of the shape for which the clone is required.</param>
        public async Task<bool> CloneShapeAsync(string shapeId)
        {
            // The bool is the script's result. The clone's id is not returned here, so a caller
            // needing it would read it back through GetShapesAsync.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.cloneShape", false, dataId, shapeId);
        }

        /// <summary>
        /// Triggers to enable the editing for text if it is not in editing state.
        /// </summary>
        public async Task EnableTextEditingAsync()
        {
            await InvokeMethod("sfBlazor.ImageEditor.enableTextEditing", dataId);
        }

        /// <summary>
        /// Checks whether the undo operation is possible or not.
        /// </summary>
        public async Task<bool> CanUndoAsync()
        {
            // This asks the script side each time, so the answer can change after any editing
            // call.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.canUndo", false, dataId);
        }

        /// <summary>
        /// Checks whether the redo operation is possible or not.
        /// </summary>
        public async Task<bool> CanRedoAsync()
        {
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.canRedo", false, dataId);
        }

        /// <summary>
        /// Gets the filter value of the specified filter option.
        /// </summary>
        /// <param name="type">Specify the image-filter option to be get.</param>
        public async Task<string> GetImageFilterAsync(ImageFilterOption type)
        {
            return await InvokeMethod<string>("sfBlazor.ImageEditor.getImageFilter", false, dataId, type);
        }

        /// <summary>
        /// Triggers to apply the changes made in the image.
        /// </summary>
        public async Task ApplyAsync()
        {
            // Apply and Discard only forward the request. Which pending change they act on is
            // decided on the script side.
            await InvokeMethod("sfBlazor.ImageEditor.apply", dataId);
        }

        /// <summary>
        /// Triggers to discard the changes made in the image.
        /// </summary>
        public async Task DiscardAsync()
        {
            await InvokeMethod("sfBlazor.ImageEditor.discard", dataId);
        }

        /// <summary>
        /// Triggers enables the active insert shape type.
        /// </summary>
        /// <param name="shapeType">Specifies the shape type to be active.</param>
        public async Task EnableActiveAnnotationAsync(ShapeType shapeType)
        {
            await InvokeMethod("sfBlazor.ImageEditor.enableActiveAnnotation", dataId, shapeType);
        }

        /// <summary>
        /// Triggers to disable the active insert shape type.
        /// </summary>
        public async Task DisableActiveAnnotationAsync()
        {
            await InvokeMethod("sfBlazor.ImageEditor.disableActiveAnnotation", dataId);
        }

        /// <summary>
        /// Triggers to bring the shape to the front.
        /// </summary>
        /// <param name="shapeId">Specifies the shape id to be brought to front.</param>
        public async Task BringToFrontAsync(string shapeId)
        {
            await InvokeMethod("sfBlazor.ImageEditor.bringToFront", dataId, shapeId);
        }

        /// <summary>
        /// Triggers to bring the shape forward.
        /// </summary>
        /// <param name="shapeId">Specifies the shape id to be brought forward.</param>
        public async Task BringForwardAsync(string shapeId)
        {
            await InvokeMethod("sfBlazor.ImageEditor.bringForward", dataId, shapeId);
        }

        /// <summary>
        /// Triggers to send the shape to back.
        /// </summary>
        /// <param name="shapeId">Specifies the shape id to be send to back.</param>
        public async Task SendToBackAsync(string shapeId)
        {
            await InvokeMethod("sfBlazor.ImageEditor.sendToBack", dataId, shapeId);
        }

        /// <summary>
        /// Triggers to send the shape backward.
        /// </summary>
        /// <param name="shapeId">Specifies the shape id to be send backward.</param>
        public async Task SendBackwardAsync(string shapeId)
        {
            await InvokeMethod("sfBlazor.ImageEditor.sendBackward", dataId, shapeId);
        }

        /// <summary>
        /// Triggers clear the image in the canvas.
        /// </summary>
        public async Task ClearImageAsync()
        {
            // This clears the canvas image through the script. It is a separate call from Discard
            // and from undo history handling.
            await InvokeMethod("sfBlazor.ImageEditor.clearImage", dataId);
        }

        /// <summary>
        /// Triggers to draw redact annotation.
        /// </summary>
        /// <param name="redactType">Specifies the type of redact annotation.</param>
        /// <param name="startX">Defines the X1 point value of the redact element.</param>
        /// <param name="startY">Defines the Y1 point value of the redact element.</param>
        /// <param name="width">Defines the width of the redact element.</param>
        /// <param name="height">Defines the height of the redact element.</param>
        /// <param name="value">Specifies the pixel value of the redact element.</param>
        public async Task<bool> DrawRedactAsync(RedactType redactType, double startX = -1, double startY = -1, double width = -1, double height = -1, int value = -1)
        {
            // Redact position and size are doubles, while value is an int. All of them use -1 for
            // "not given", so a pixel value of exactly -1 cannot be requested.
            double? redactStartX = startX;
            double? redactStartY = startY;
            double? redactWidth = width;
            double? redactHeight = height;
            int? redactValue = value;
            if (startX == -1)
                redactStartX = null;
            if (startY == -1)
                redactStartY = null;
            if (width == -1)
                redactWidth = null;
            if (height == -1)
                redactHeight = null;
            if (value == -1)
                redactValue = null;
            // redactType is always sent and comes before the geometry, matching the script
            // function's parameter order.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.drawRedact", false, dataId, redactType, redactStartX, redactStartY, redactWidth, redactHeight, redactValue);
        }

        /// <summary>
        /// Triggers to get all the added redact annotations.
        /// </summary>
        public async Task<RedactSettings[]> GetRedactsAsync()
        {
            return await InvokeMethod<RedactSettings[]>("sfBlazor.ImageEditor.getRedacts", false, dataId);
        }

        /// <summary>
        /// Triggers to select the redact based on given redact identifier.
        /// </summary>
        /// <param name="id">Specifies that the redact should be selected based on it identifier.</param>
        public async Task<bool> SelectRedactAsync(string id)
        {
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.selectRedact", false, dataId, id);
        }

        /// <summary>
        /// Triggers to delete the redact element based on the given identifier.
        /// </summary>
        /// <param name="id">Specifies that the redact element should be deleted based on it identifier.</param>
        public async Task DeleteRedactAsync(string id)
        {
            await InvokeMethod("sfBlazor.ImageEditor.deleteRedact", dataId, id);
        }

        /// <summary>
        /// Triggers to update the specific redact properties based on it's identifier.
        /// </summary>
        /// <param name="setting">Specifies the redact element to be updated.</param>
        /// <param name="isSelected">Specifies whether the redact element is selected or not.</param>
        public async Task<bool> UpdateRedactAsync(RedactSettings setting, bool isSelected = false)
        {
            // As with UpdateShapeAsync, the whole settings object is serialized and sent together
            // with the selection flag.
            return await InvokeMethod<bool>("sfBlazor.ImageEditor.updateRedact", false, dataId, setting, isSelected);
        }
    }
}
