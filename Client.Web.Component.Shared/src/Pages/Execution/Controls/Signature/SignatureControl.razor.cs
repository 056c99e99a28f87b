/*
 * Renders a signature field for a SignatureViewModel: a prompt, a preview of the current
 * signature, an edit icon while it is empty and a clear button once it has content. The rendering
 * path is chosen once at initialization. With an in-process JS runtime, the preview is a SkiaSharp
 * canvas that draws a bitmap decoded from the model's value stream and rescales it when the canvas
 * size changes. Otherwise it is an img element whose content ImagePreviewService sets by element
 * id. RegisterEvents subscribes to OnValueUpdated and renders the current value at once; clicks
 * and Enter call model.Open, and the clear button calls model.Clear. Dispose sets a flag, so async
 * decodes that finish later discard their bitmaps instead of storing them.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SkiaSharp;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using SkiaSharp.Views.Blazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.Signature;

using ElbeRix.Framework.Util;

/// <summary>
/// Bitmap fields are owned here and released through DisposeBitmaps, both when the value changes
/// and when the component is disposed.
/// </summary>
public class SignatureControl : BaseControl<SignatureViewModel> {

    /// <summary>
    /// SVG markup passed as the MudIcon Icon parameter in both render paths.
    /// </summary>
    private const string EditIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM5.92 19H5v-.92l9.06-9.06.92.92L5.92 19zM20.71 5.63l-2.34-2.34c-.2-.2-.45-.29-.71-.29s-.51.1-.7.29l-1.83 1.83 3.75 3.75 1.83-1.83c.39-.39.39-1.02 0-1.41z\"/>";

    private const string ClearIcon =
        "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z\"/>";

    [Inject] private ISignatureStrings SignatureStrings { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ImagePreviewService ImagePreviewService { get; set; } = null!;
    [Inject] private IJSRuntime JsRuntime { get; set; } = null!;

    /// <summary>
    /// The id is unique per instance, so ImagePreviewService can target this control's img element
    /// even when several signature controls share a page.
    /// </summary>
    private readonly string _signaturePreviewElementId = $"signaturePreview-{Guid.NewGuid().ToShortGuid()}";

    /// <summary>
    /// Full-size decoded signature, kept so each resize scales from the source rather than from an
    /// already resized copy.
    /// </summary>
    private SKBitmap? _originalSignature;
    private SKCanvasView? _signatureCanvasPreview;
    /// <summary>
    /// Bitmap actually painted: either the same object as _originalSignature right after a restore,
    /// or a separately owned resized copy. Whether it is null also drives SignatureClass, the edit
    /// icon and the canvas-path clear button.
    /// </summary>
    private SKBitmap? _signaturePreviewBitmap;
    /// <summary>
    /// Set when a new signature is decoded; it forces the next paint to draw and skips the resize
    /// step during that paint.
    /// </summary>
    private bool _restoreImage;
    /// <summary>
    /// Last canvas size seen by OnPaintSurface; since both start at 0, the first paint always
    /// counts as a size change.
    /// </summary>
    private int _lastCanvasWidth;
    private int _lastCanvasHeight;
    /// <summary>
    /// One-shot request to wipe the canvas on the next paint after the value becomes empty.
    /// </summary>
    private bool _clear;
    private bool _supportsJavaScript;
    /// <summary>
    /// Checked after awaits, so work that finishes after disposal does not store bitmaps or
    /// invalidate the canvas.
    /// </summary>
    private bool _isDisposed;

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        if (!TryGetViewModel(out var model))
            return;

        // Sequence numbers are fixed literals so the renderer's diff can match elements between
        // renders; each branch uses its own range.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "display: block");
        builder.OpenComponent<ControlPrompt>(2);
        builder.AddComponentParameter(3, "Prompt", model.Prompt);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(5, "div");
        // Canvas path: needs an in-process JS runtime, as decided in OnInitialized.
        if (_supportsJavaScript) {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "signatureInlinePreviewWrapper");

            builder.OpenComponent<SKCanvasView>(8);
            // Clicking opens the drawing canvas, and keydown lets Enter do the same via
            // ItemFocused.
            builder.AddComponentParameter(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDrawCanvas));
            builder.AddComponentParameter(10, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, ItemFocused));
            builder.AddComponentParameter(11, "OnPaintSurface", new Action<SKPaintSurfaceEventArgs>(OnPaintSurface));
            builder.AddComponentParameter(12, "IgnorePixelScaling", true);
            builder.AddComponentParameter(13, "class", SignatureClass);
            builder.AddComponentParameter(14, "tabindex", "0");
            // The reference is kept so value changes can call Invalidate to force a repaint.
            builder.AddComponentReferenceCapture(15, value => _signatureCanvasPreview = (SKCanvasView)value);
            builder.CloseComponent();

            // The edit overlay shows only while nothing is decoded, and its click also reports
            // focus through OnClick.
            if (_signaturePreviewBitmap == null) {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", SignatureIconClass);
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
                builder.OpenComponent<MudIcon>(19);
                builder.AddComponentParameter(20, "Icon", EditIcon);
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (HasInlineSignature(model)) {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "signatureInlineClearButton");
                builder.OpenComponent<MudIconButton>(23);
                builder.AddComponentParameter(24, "Class", "signatureInlineClearAction");
                builder.AddComponentParameter(25, "Icon", ClearIcon);
                builder.AddComponentParameter(26, "Size", Size.Small);
                builder.AddComponentParameter(27, "aria-label", SignatureStrings.Title);
                builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearRequest));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        } else {
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "signatureInlinePreviewWrapper");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", SignatureClass);
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDrawCanvas));
            // The img stays empty until ImagePreviewService fills it by
            // _signaturePreviewElementId.
            builder.OpenElement(34, "img");
            builder.AddAttribute(35, "style", "background-color: #efefef");
            builder.AddAttribute(36, "id", _signaturePreviewElementId);
            builder.CloseElement();

            if (model.Value.IsNone()) {
                builder.OpenComponent<MudIcon>(37);
                builder.AddComponentParameter(38, "Icon", EditIcon);
                builder.AddComponentParameter(39, "Class", SignatureIconClass);
                builder.AddComponentParameter(40, "Style", "align-self: center");
                builder.CloseComponent();
            }

            builder.CloseElement();

            if (HasInlineSignature(model)) {
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "signatureInlineClearButton");
                // Stops the clear button's click from bubbling to enclosing elements.
                builder.AddEventStopPropagationAttribute(43, "onclick", true);
                builder.OpenComponent<MudIconButton>(44);
                builder.AddComponentParameter(45, "Class", "signatureInlineClearAction");
                builder.AddComponentParameter(46, "Icon", ClearIcon);
                builder.AddComponentParameter(47, "Size", Size.Small);
                builder.AddComponentParameter(48, "aria-label", SignatureStrings.Title);
                builder.AddComponentParameter(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearRequest));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override void OnInitialized() {
        // Evaluated once, so both render paths and HasInlineSignature stay consistent for the
        // component's lifetime.
        _supportsJavaScript = JsRuntime is IJSInProcessRuntime;
        base.OnInitialized();
    }

    protected override void RegisterEvents(SignatureViewModel model) {
        model.OnValueUpdated += Restore;
        // Renders the value already present at registration, not only later updates.
        HandleValueRendering();
    }

    protected override void UnregisterEvents(SignatureViewModel model) {
        model.OnValueUpdated -= Restore;
    }

    /// <summary>
    /// The event may be raised outside the renderer's context, so InvokeAsync marshals the work;
    /// the returned task goes to CatchAndLog instead of being awaited.
    /// </summary>
    private void Restore(object? b, EventArgs __) => InvokeAsync(HandleValueRendering).CatchAndLog();

    private void HandleValueRendering() {
        if (!TryGetViewModel(out var model))
            return;

        // Switch runs the first delegate with a stream factory when a value exists, and the second
        // when there is none.
        if (JsRuntime is IJSInProcessRuntime) {
            model.Value.Switch(RestoreSignatureFromStreamAsync,
                async () => {
                    // Empty value: free the bitmaps, request a canvas wipe, re-render so the edit
                    // icon returns, then invalidate to trigger the clearing paint.
                    DisposeBitmaps();
                    _clear = true;
                    await InvokeAsync(StateHasChanged);
                    if (!_isDisposed)
                        _signatureCanvasPreview?.Invalidate();
                });
            return;
        }

        model.Value.Switch(RestoreSignatureImageFromStreamAsync,
            async () => {
                // An empty string blanks the img element when there is no value.
                await ImagePreviewService.SetImage(_signaturePreviewElementId, string.Empty);
                await InvokeAsync(StateHasChanged);
            });
    }

    private void ItemFocused(KeyboardEventArgs e) {
        // Ignores auto-repeat, so holding Enter opens the canvas only once.
        if (e.Repeat)
            return;

        if (e is { CtrlKey: false, Code: "Enter" } && TryGetViewModel(out var model))
            model.Open();
    }

    private async void RestoreSignatureImageFromStreamAsync(Func<Task<Stream>> source) {
        await ImagePreviewService.ShowImage(_signaturePreviewElementId, async () => await source());
        await InvokeAsync(StateHasChanged);
    }

    private async void RestoreSignatureFromStreamAsync(Func<Task<Stream>> source) {
        await using var stream = await source();
        // Decode can return null for unreadable data, which leaves both fields null and the edit
        // icon showing.
        var signature = SKBitmap.Decode(stream);

        // The component may have been disposed while the stream was awaited; the decoded bitmap is
        // then released instead of stored.
        if (_isDisposed) {
            signature?.Dispose();
            return;
        }

        DisposeBitmaps();
        // Both fields share one bitmap until the first resize; DisposeBitmaps compares references
        // so it is disposed only once.
        _signaturePreviewBitmap = signature;
        _originalSignature = signature;
        _restoreImage = true;

        await InvokeAsync(StateHasChanged);
        if (!_isDisposed)
            _signatureCanvasPreview?.Invalidate();
    }

    private void OnPaintSurface(SKPaintSurfaceEventArgs e) {
        var flush = false;

        // Example: a 600x400 signature on a 300x100 canvas gives fitScale min(0.5, 0.25) = 0.25,
        // so it is resized to 150x100.
        if (_lastCanvasWidth != e.Info.Width || _lastCanvasHeight != e.Info.Height) {
            _lastCanvasWidth = e.Info.Width;
            _lastCanvasHeight = e.Info.Height;

            // Skipped on the paint right after a restore; the draw step below still fits that
            // bitmap to the canvas.
            if (_signaturePreviewBitmap is { } signaturePreviewBitmap && _originalSignature is { } original && !_restoreImage) {
                // The helper is told whether the canvas is wider than the source, i.e. whether
                // this is an upscale.
                var samplingOptions = SKScalingHelper.GetSamplingOptions(e.RawInfo.Width > original.Width);
                var fitScale = Math.Min((float)e.Info.Width / original.Width, (float)e.Info.Height / original.Height);
                var fitWidth = Math.Max(1, (int)Math.Round(original.Width * fitScale));
                var fitHeight = Math.Max(1, (int)Math.Round(original.Height * fitScale));
                var resizedBitmap = original.Resize(original.Info.WithSize(fitWidth, fitHeight), samplingOptions);
                // The original is not disposed while the preview still shares it.
                if (signaturePreviewBitmap != original)
                    signaturePreviewBitmap.Dispose();
                _signaturePreviewBitmap = resizedBitmap;
            }

            flush = true;
        }

        if (_clear) {
            e.Surface.Canvas.Clear(SKColors.Transparent);
            _clear = false;
        }

        // Draws only once the component has rendered, and only for a new image or a new size.
        if (IsRendered && (_restoreImage || flush) && _signaturePreviewBitmap != null) {
            e.Surface.Canvas.Clear(SKColors.Transparent);
            var image = SKImage.FromBitmap(_signaturePreviewBitmap!);

            using var paint = new SKPaint();
            paint.IsAntialias = true;

            // Letterboxes: a 150x100 image on a 300x100 surface gives scales 2 and 1, uses 1, and
            // centres it at offsetX 75, offsetY 0.
            var scale = (float)e.RawInfo.Width / image.Width;
            var scaleHeight = (float)e.RawInfo.Height / image.Height;
            var bitmapScale = Math.Min(scale, scaleHeight);
            var offsetX = (e.RawInfo.Width - bitmapScale * image.Width) / 2;
            var offsetY = (e.RawInfo.Height - bitmapScale * image.Height) / 2;

            var rect = new SKRect(
                offsetX,
                offsetY,
                offsetX + (bitmapScale * image.Width),
                offsetY + (bitmapScale * image.Height));

            var samplingOptions = SKScalingHelper.GetSamplingOptions(e.RawInfo.Width > image.Width);
            e.Surface.Canvas.DrawImage(image, rect, samplingOptions, paint);
            e.Surface.Canvas.Flush();

            // Later paints at the same size skip the draw until something changes again.
            _restoreImage = false;
        }
    }

    private void OpenDrawCanvas() =>
        TryGetViewModel().IfSome(model => {
            model.Open();
        });

    /// <summary>
    /// Used by the edit overlay: reports focus before opening, which a canvas click does not do.
    /// </summary>
    private void OnClick() {
        ControlFocused();
        OpenDrawCanvas();
    }

    private void ClearRequest() =>
        TryGetViewModel().IfSome(model => {
            model.Clear();
        });

    /// <summary>
    /// The content class is added only while no bitmap is decoded.
    /// </summary>
    private string SignatureClass =>
        "signatureContainer signatureCanvasPreview " +
        (_signaturePreviewBitmap == null ? "signatureCanvasPreviewContent" : string.Empty);

    private static string SignatureIconClass => "signatureContainer signaturePreviewIcon";

    /// <summary>
    /// Without JS, the model value decides; with JS, only a successfully decoded bitmap counts as a
    /// signature.
    /// </summary>
    private bool HasInlineSignature(SignatureViewModel model) =>
        !_supportsJavaScript
            ? model.Value.IsSome()
            : _signaturePreviewBitmap is not null;

    private void DisposeBitmaps() {
        // Disposes the preview only when it is a separate resized copy, avoiding a second dispose
        // of the shared original.
        if (_signaturePreviewBitmap != _originalSignature)
            _signaturePreviewBitmap?.Dispose();

        _originalSignature?.Dispose();

        _signaturePreviewBitmap = null;
        _originalSignature = null;
    }

    protected override ValueTask Dispose(SignatureViewModel model) {
        // Set before freeing bitmaps, so pending async restores see it after their awaits.
        _isDisposed = true;
        DisposeBitmaps();
        return ValueTask.CompletedTask;
    }
}
