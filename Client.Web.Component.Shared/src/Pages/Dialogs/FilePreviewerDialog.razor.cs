/*
 * Shows a file preview inside a MudDialog whose tree is built by hand rather than from markup.
 * When IsImage is true, an SKCanvasView paints the image decoded from Stream, scaled to fit and
 * centred; otherwise a "not an image" message and a download button appear. The decoded image is
 * cached in a field on the first paint, reused on later paints and released in Dispose.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using ElbeRix.Framework.Util;
using SkiaSharp;
using SkiaSharp.Views.Blazor;

namespace Client.Web.Component.Shared.Pages.Dialogs
{
    public class FilePreviewerDialog : ComponentBase, IDisposable
    {
        /// <summary>
        /// SVG path markup handed to the download button as its EndIcon.
        /// </summary>
        private const string DownloadIcon =
            "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16.59 9H15V4c0-.55-.45-1-1-1h-4c-.55 0-1 .45-1 1v5H7.41c-.89 0-1.34 1.08-.71 1.71l4.59 4.59c.39.39 1.02.39 1.41 0l4.59-4.59c.63-.63.19-1.71-.7-1.71zM5 19c0 .55.45 1 1 1h12c.55 0 1-.45 1-1s-.45-1-1-1H6c-.55 0-1 .45-1 1z\"/>";

        [Parameter, EditorRequired]
        public string Name { get; set; } = null!;

        [Parameter, EditorRequired]
        public bool IsImage { get; set; }

        /// <summary>
        /// Read only in OnPaintSurface, on the first paint; this component never disposes it.
        /// </summary>
        [Parameter]
        public Stream Stream { get; set; }

        /// <summary>
        /// Stays empty until the first paint decodes Stream, so the decode runs once rather than on
        /// every repaint.
        /// </summary>
        private IMaybe<SKImage> _image = Actually.No<SKImage>();

        /// <summary>
        /// Sequence numbers stay fixed constants in both methods so the diff can match elements
        /// across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "Class", "inboxDialogContainer");
            builder.AddComponentParameter(2, "DefaultFocus", DefaultFocus.FirstChild);
            builder.AddAttribute(3, "DialogContent", (RenderFragment)RenderContent);
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder content)
        {
            content.OpenElement(4, "div");
            content.AddAttribute(5, "style", "height: 100%; padding: 20px");

            content.OpenElement(6, "h3");
            content.AddAttribute(7, "style", "margin-bottom: 10px");
            content.AddContent(8, Name);
            content.CloseElement();

            // Only the image branch creates the canvas, so OnPaintSurface and the decode never run
            // for other files.
            if (IsImage)
            {
                content.OpenElement(9, "div");
                content.AddAttribute(10, "style", "display: flex; justify-content: center; height: 90%; width: 100%");
                content.OpenComponent<SKCanvasView>(11);
                content.AddComponentParameter(12, "OnPaintSurface", new Action<SKPaintSurfaceEventArgs>(OnPaintSurface));
                content.AddComponentParameter(13, "style", "width: 100%; height: 100%;");
                content.CloseComponent();
                content.CloseElement();
            }
            else
            {
                content.OpenElement(14, "p");
                content.AddContent(15, FilePreviewStrings.FileNotImageText);
                content.CloseElement();
                // Literal whitespace between the message and the button, as Razor markup would
                // emit it.
                content.AddMarkupContent(16, "\r\n                ");

                content.OpenElement(17, "div");
                content.AddAttribute(18, "style", "display: flex; justify-content: center; margin-top: 10px");
                content.OpenComponent<MudButton>(19);
                content.AddComponentParameter(20, "Variant", Variant.Filled);
                content.AddComponentParameter(21, "EndIcon", DownloadIcon);
                content.AddComponentParameter(22, "Color", Color.Primary);
                content.AddAttribute(23, "ChildContent", (RenderFragment)(buttonContent =>
                    buttonContent.AddContent(24, FilePreviewStrings.DownloadFileText)));
                content.CloseComponent();
                content.CloseElement();
            }

            content.CloseElement();
        }

        public void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            try
            {
                if (_image.IsNone())
                {
                    // Decoding reads Stream to its end, so a second decode from the same stream
                    // would not see the data; the cached value avoids that.
                    _image = SKImage.FromEncodedData(Stream).ToSome();
                }

                // Skips drawing when the cache holds no image.
                if (!_image.TryGetValue(out var image))
                {
                    return;
                }

                //获取画布和画布尺寸
                SKCanvas canvas = e.Surface.Canvas;
                canvas.Clear();
                // 计算图片的缩放比例以适应画布
                float scale = Math.Min((float)e.Info.Width / image.Width, (float)e.Info.Height / image.Height);
                float offsetX = (e.Info.Width - scale * image.Width) / 2;
                float offsetY = (e.Info.Height - scale * image.Height) / 2;

                // 绘制图片
                var destRect = new SKRect(offsetX, offsetY, offsetX + scale * image.Width, offsetY + scale * image.Height);

                // 设置画笔
                using var paint = new SKPaint();
                // Passes true when the raw surface is at least as wide as the image.
                var sampling = SKScalingHelper.GetSamplingOptions(e.RawInfo.Width >= image.Width);
                canvas.DrawImage(image, destRect, sampling, paint);
                canvas.Flush();
            }
            catch
            {
                // avoid catching when default close animation is done
            }
        }

        [Inject]
        private IFilePreviewStrings FilePreviewStrings { get; set; } = null!;

        /// <summary>
        /// Releases only the cached image.
        /// </summary>
        public void Dispose()
        {
            if (_image.TryGetValue(out var image))
            {
                image.Dispose();
            }
        }
    }
}
