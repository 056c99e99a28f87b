/*
 * Runs a webcam dialog. After the first render it asks CameraScriptHelper to list the cameras, and
 * choosing a camera (the first one by default) restarts the video stream through that helper. The
 * helper reports back through four events: camera enabled, image changed, permission denied and no
 * camera found. Each handler updates the status flags and requests a re-render on the renderer's
 * context. A captured frame arrives as a data URI and is decoded into an SKBitmap, which
 * OnPaintSurface draws scaled to the canvas. When the dialog is closed with a picture captured,
 * the bitmap is re-encoded as PNG and passed to the view model's Save.
 */
using System.Collections.Immutable;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using SkiaSharp;
using SkiaSharp.Views.Blazor;

namespace Client.Web.Component.Shared.Pages.Dialogs;

using ElbeRix.Framework.Util;
public partial class CameraDialog : IAsyncDisposable, IKeyListener
{
    private static int ReturnWidth() => 320;
    private static int ReturnHeight() => 240;
    /// <summary>
    /// Holds the last data URI from the helper; CloseDialog saves only when this is non-empty and a
    /// picture is flagged as captured.
    /// </summary>
    string _frameUri = string.Empty;
    private bool _isWebcamOpen;
    private bool _isPictureCaptured;
    private bool _cameraEnabled;
    private bool _loadingCamera;
    private bool _supportsSkCanvas;
    /// <summary>
    /// The decoded frame that OnPaintSurface draws and ConvertCanvasToStream encodes; null means
    /// there is nothing to draw or save.
    /// </summary>
    private SKBitmap? _cameraPreviewBitmap;
    private SKCanvasView? _canvasView;
    private string _selectedCameraId = string.Empty;
    /// <summary>
    /// Handle returned by KeyEventService.Connect, kept so DisposeAsync can disconnect; it stays
    /// null until the first-render setup has finished.
    /// </summary>
    private Guid? _connectionId;
    private bool _permissionDenied;

    [Parameter]
    public CameraViewModel? ViewModel { get; set; } = null!;

    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject]
    private CameraScriptHelper CameraScriptHelper { get; set; } = null!;

    [Inject]
    private KeyEventService KeyEventService { get; set; } = null!;

    [Inject]
    private IJSRuntime Js {get; set; } = null!;

    public string SelectedCameraId 
    {
        get => _selectedCameraId;
        set
        {
            // Only a changed id restarts the stream, so setting the same camera again does
            // nothing. The restart is dispatched through InvokeAsync without awaiting, so the
            // setter returns before StartWebCam finishes.
            if (_selectedCameraId != value)
            {
                _selectedCameraId = value;
                InvokeAsync(async () =>
                {
                    await OnCameraSelected();
                });
                
            }
        }
    }

    protected override void OnInitialized()
    {
        if (ViewModel is not null)
        {
            ViewModel.PropertyChanged += OnPropertyChanged;
            ViewModel.OnClose += Close;
        }
        CameraScriptHelper.OnCameraEnabled += EnableCamera;
        CameraScriptHelper.OnImageChanged += ProcessImage;
        CameraScriptHelper.OnCameraPermissionDenied += HandleCameraPermissionDenied;
        CameraScriptHelper.OnNoCameraFound += HandleNoCameraFound;

        // True only when the JS runtime is an IJSInProcessRuntime, as it is under Blazor
        // WebAssembly.
        _supportsSkCanvas = Js is IJSInProcessRuntime;
        // Loading starts as true; EnableCamera, HandleNoCameraFound or
        // HandleCameraPermissionDenied clear it.
        _loadingCamera = true;
        base.OnInitialized();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Camera detection needs JS interop, which is only available after the first render; the
        // key listener is registered once detection returns.
        if (firstRender)
        {
            await DetectCameras();
            _connectionId = KeyEventService.Connect(this, 2);
        }
        await base.OnAfterRenderAsync(firstRender);
    }

    private async void OnPropertyChanged(object? b, object? e)
    {
        await InvokeAsync(StateHasChanged);
    }

    private async Task OnCameraSelected()
    {
        await StartWebCam();
    }

    private void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        // Clearing first means that when StartWebCam has nulled the bitmap, the canvas is left
        // blank and transparent.
        e.Surface.Canvas.Clear(SKColors.Transparent);
        if(_cameraPreviewBitmap is null)
        {
            e.Surface.Canvas.Flush();
            return;
        }
        // This sampling choice depends on whether the surface is narrower than the bitmap, and it
        // is used only for the resize below.
        var samplingOptions = SKScalingHelper.GetSamplingOptions((e.RawInfo.Width < _cameraPreviewBitmap.Info.Width));
		
        // The size check uses e.Info but the resize targets e.RawInfo. After a resize the image
        // already matches the raw surface, so the scale below comes out as 1.
        var bitmap = _cameraPreviewBitmap.Info.Width != e.Info.Width || _cameraPreviewBitmap.Info.Height != e.Info.Height ? _cameraPreviewBitmap.Resize(_cameraPreviewBitmap.Info.WithSize(e.RawInfo.Width, e.RawInfo.Height), samplingOptions) : _cameraPreviewBitmap;
        var customImage = SKImage.FromBitmap(bitmap);

        using var paint = new SKPaint();
        paint.IsAntialias = true;

        // The image is fitted inside the surface with its aspect ratio kept and is centred. For
        // example, a 320x240 image on a 640x360 surface gives a scale of min(2, 1.5) = 1.5, a
        // drawn size of 480x360, centerX = 80 and centerY = 0.
        var scale = Math.Min((float)e.RawInfo.Width / customImage.Width, (float)e.RawInfo.Height / customImage.Height);
        var centerX = (e.RawInfo.Width - scale * customImage.Width) / 2f;
        var centerY = (e.RawInfo.Height - scale * customImage.Height) / 2f;

        var targetRect = new SKRect(centerX, centerY, centerX + scale * customImage.Width, centerY + scale * customImage.Height);

        samplingOptions = SKScalingHelper.GetSamplingOptions((e.RawInfo.Width >= customImage.Width));
        e.Surface.Canvas.DrawImage(customImage, targetRect, samplingOptions, paint);
        e.Surface.Canvas.Flush();
    }

    /// <summary>
    /// Every key is reported as handled, repeats included, and repeats are otherwise ignored.
    /// Escape closes the dialog without saving.
    /// </summary>
    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        if (args.Repeat) return new ValueTask<bool>(true);

        if (args.Key == "Escape")
        {
            MudDialog.Close();
            _isWebcamOpen = false;
        }

        return new ValueTask<bool>(true);
    }

    private void HandleCameraPermissionDenied(object? sender, EventArgs e)
    {
        _loadingCamera = false;
        _permissionDenied = true;
        InvokeAsync(StateHasChanged);
    }

    private void HandleNoCameraFound(object? sender, EventArgs e)
    {
        _loadingCamera = false;
        InvokeAsync(StateHasChanged);
    }

    private void EnableCamera(object? sender, EventArgs eventArgs)
    {
        // Called once video is streaming: the preview is shown, any earlier capture flag is
        // cleared and loading ends.
        _cameraEnabled = true;
        _isWebcamOpen = true;
        _isPictureCaptured = false;

        _loadingCamera = false;
        InvokeAsync(StateHasChanged);
    }

    private async Task StartWebCam()
    {
        // Clears the previous frame, bitmap and capture flag and repaints the canvas blank before
        // the helper deletes its picture and starts video on the selected device. Loading then
        // stays true until one of the helper's events clears it.
        _frameUri = string.Empty;
        _cameraPreviewBitmap = null;
        _isPictureCaptured = false;
        _canvasView?.Invalidate();
        await CameraScriptHelper.DeletePicture();
        await CameraScriptHelper.StartVideo(_selectedCameraId);
        _loadingCamera = true;
        await InvokeAsync(StateHasChanged);
    }

    private async Task DetectCameras()
    {
        _loadingCamera = true;
        await CameraScriptHelper.DetectCameras();
        //set the first cameraId as default
        if (CameraScriptHelper.Cameras.Any())
        {
            // Assigning through the property rather than the field is what starts the first
            // camera; with an empty list nothing is started here.
            SelectedCameraId = CameraScriptHelper.Cameras[0].Id;
        }
        await InvokeAsync(StateHasChanged);
    }

    private async Task StopWebCam()
    {
        _isWebcamOpen = false;
        await CameraScriptHelper.StopVideo();
        _cameraEnabled = false;
        _frameUri = string.Empty;
        await InvokeAsync(StateHasChanged);
    }

    private async Task CaptureFrame()
    {
        // This only requests the capture and stops the stream; the frame itself arrives later
        // through OnImageChanged and ProcessImage.
        await CameraScriptHelper.CaptureFrame();
        await CameraScriptHelper.StopVideo();
        _isPictureCaptured = true;
        _isWebcamOpen = false;
    }

    /// <summary>
    /// Returns the SVG path markup for the dialog icon, with one set of paths when not edited and
    /// the other when edited.
    /// </summary>
    private string CameraDialogIcon(bool isEdited) => !isEdited ? 
        @"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z""/>" : 
        @"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm2 16H5V5h11.17L19 7.83V19zm-7-7c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3zM6 6h9v4H6z""/>";

    private async void CloseDialog()
    {
        // The PNG stream is created once up front, so the Func given to FileDirectStream returns
        // that same stream on every call. Afterwards the webcam is stopped and the dialog is
        // closed on the renderer's context.
        if(_frameUri != string.Empty && _isPictureCaptured)
        {
            var fileData = new FileInputData()
            {
                FileName = $"camera-control-{Guid.NewGuid()}",
                FileExtension = ".png"
            };
            var inputStream = ConvertCanvasToStream();
            fileData.FileDirectStream = new Func<Task<Stream>>(() => Task.FromResult(inputStream)).ToSome();
            ViewModel?.Save(fileData);
        }

        await StopWebCam();
        await InvokeAsync(() => { MudDialog.Close(); });
    }

    private void Close(object? b, EventArgs args)
    {
        // Raised by the view model's OnClose; it closes the dialog without saving, and CatchAndLog
        // handles any exception from the dispatched work.
        InvokeAsync(() =>
        {
            _isPictureCaptured = false;
            _isWebcamOpen = false;
            MudDialog.Close();
        })
        .CatchAndLog();
    }

    void ProcessImage(object? sender, string imageString)
    {
        //create picture from image
        _frameUri = imageString;
        // The text after the first comma of the data URI is decoded as Base64; input with no comma
        // throws.
        var imageBytes = Convert.FromBase64String(_frameUri.Split(',')[1]);
        var imageStream = new MemoryStream(imageBytes);
        _cameraPreviewBitmap = SKBitmap.Decode(imageStream);
        _isPictureCaptured = true;
        InvokeAsync(StateHasChanged);
    }

    Stream ConvertCanvasToStream()
    {
        // Returns an empty stream when there is no bitmap. Otherwise the field is cleared after
        // encoding, so a second call also returns Stream.Null.
        if (_cameraPreviewBitmap is null)
        {
            return Stream.Null;
        }

        var data = _cameraPreviewBitmap.Encode(SKEncodedImageFormat.Png, 100);
        _cameraPreviewBitmap = null;
        return data.AsStream();
    }

    public async ValueTask DisposeAsync()
    {
        // Unsubscribes before the helper is disposed so that no late helper event reaches this
        // component; the key listener is disconnected only if it was connected.
        CameraScriptHelper.OnCameraEnabled -= EnableCamera;
        CameraScriptHelper.OnImageChanged -= ProcessImage;
        CameraScriptHelper.OnCameraPermissionDenied -= HandleCameraPermissionDenied;
        CameraScriptHelper.OnNoCameraFound -= HandleNoCameraFound;
        await CameraScriptHelper.DisposeAsync();

        if (ViewModel is not null)
        {
            ViewModel.PropertyChanged -= OnPropertyChanged;
            ViewModel.OnClose -= Close;
        }

        if(_connectionId is not null)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }
    }

    private string GetCanvasStyle(bool isPictureTaken)
    {
        // The canvas is shown only once a picture exists, and it is capped at 320x240 with that
        // aspect ratio; the video style below shows the video only while the webcam is open.
        return $"display: {(isPictureTaken ? "block" : "none")}; position: absolute; max-width: 320px; max-height: 240px; aspect-ratio: 320 / 240 !important;";
    }

    private string GetVideoStyle(bool isWebcamOpen)
    {
        return $"display: {(isWebcamOpen ? "block" : "none")};";
    }
}
