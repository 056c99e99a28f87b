/*
 * Shows a CameraViewModel's value as an image preview and lets the user pick a file, open a
 * capture dialog, edit or clear it. Rendering is gated by _shouldRender: property changes, value
 * updates and preview work set it, and OnAfterRenderAsync clears it after each render. When the
 * model is attached or raises OnValueUpdated, _valueRenderPending is set. The next
 * OnAfterRenderAsync consumes that flag and calls HandleValueRendering, which shows either the
 * stored image or the placeholder icon through ImagePreviewService. It then re-renders so the
 * icon's CSS class follows _hasImage. Device detection runs once, on the first render.
 */
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Pages.Dialogs;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    using ElbeRix.Framework.Util;

    public partial class CameraControl : BaseControl<CameraViewModel>
    {
        [Inject] private CheckDeviceService DeviceService { get; set; } = null!;
        [Inject] private ICameraStrings CameraStrings { get; set; } = null!;
        [Inject] private ImagePreviewService ImagePreviewService { get; set; } = null!;
        [Inject] private IJSRuntime Js { get; set; } = null!;
        [Inject] private IDialogService DialogService { get; set; } = null!;

        /// <summary>
        /// Each instance gets its own GUID-suffixed ids, so several controls on one page address
        /// distinct DOM elements from JS and the preview service.
        /// </summary>
        private readonly string _elementId = "cameraFileSelection-" + Guid.NewGuid().ToShortGuid();
        private readonly string _captureElementId = "cameraCapture-" + Guid.NewGuid().ToShortGuid();
        private readonly string _cameraPreviewElementId = "cameraPreview-" + Guid.NewGuid().ToShortGuid();
        private bool _isMobile = false;
        /// <summary>
        /// Anything needing a repaint sets this to true, and OnAfterRenderAsync resets it, so
        /// renders nothing asked for are skipped.
        /// </summary>
        private bool _shouldRender;
        private const string CameraPreviewIcon = "camera-preview-icon.svg";
        private const string ClearIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";
        private const string LibraryIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M15 2H6c-1.1 0-2 .9-2 2v16c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V7l-5-5zM6 20V4h8v4h4v12H6zm10-10v5c0 2.21-1.79 4-4 4s-4-1.790-4-4V8.5c0-1.47 1.26-2.64 2.76-2.49 1.3.13 2.24 1.32 2.24 2.63V15h-2V8.5c0-.28-.22-.5-.5-.5s-.5.22-.5.5V15c0 1.1.9 2 2 2s2-.9 2-2v-5h2z\"/>";
        private const string CameraIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><circle cx=\"12\" cy=\"12\" r=\"3.2\"/><path d=\"M9 2L7.17 4H4c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V6c0-1.1-.9-2-2-2h-3.17L15 2H9zm3 15c-2.76 0-5-2.24-5-5s2.24-5 5-5 5 2.24 5 5-2.24 5-5 5z\"/>";
        /// <summary>
        /// Set to true after an image is shown and to false after the placeholder;
        /// GetClassForIconComponent reads it.
        /// </summary>
        private bool _hasImage;
        /// <summary>
        /// Drawing the value is deferred to after a render because the preview element must already
        /// exist in the DOM.
        /// </summary>
        private bool _valueRenderPending;

        protected override bool ShouldRender() => _shouldRender;

        protected override void UnregisterEvents(CameraViewModel model) => model.OnValueUpdated -= Restore;
        protected override void RegisterEvents(CameraViewModel model)
        {
            model.OnValueUpdated += Restore;
            // Ensures the value present when the model is attached is drawn after the next render,
            // even if no update event follows.
            _valueRenderPending = true;
        }

        protected override void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            _shouldRender = true;

            base.OnPropertyChanged(sender, e);
        }

        private async Task OpenFileSelection(KeyboardEventArgs args)
        {
            // A held key fires repeated keydown events; only the first one opens the picker.
            if (args.Repeat)
                return;

            if (args.Key == "Enter")
                await Js.InvokeVoidAsync("onClickElement", [_elementId]);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Device detection uses JS interop, which is available only after the first
                // render; the forced re-render lets the markup react to _isMobile.
                await DeviceService.Initialize();
                _isMobile = await DeviceService.IsMobile();
                _shouldRender = true;
                await InvokeAsync(StateHasChanged);
            }

            if (_valueRenderPending)
            {
                // The flag is cleared before handling, so the renders that handling triggers do
                // not start it again.
                _valueRenderPending = false;
                HandleValueRendering();
            }

            _shouldRender = false;
            await base.OnAfterRenderAsync(firstRender);
        }

        private string GetClassForIconComponent()
        {
            if (_hasImage)
                return "cameraInlineCanvasPreviewHidden";

            return "cameraInlineCanvasPreview";
        }

        private static string Visible(bool visible)
        {
            if (!visible)
                return "display: none;";

            return string.Empty;
        }

        /// <summary>
        /// The event may arrive off the renderer's context, so the state changes go through
        /// InvokeAsync; the returned task goes to CatchAndLog rather than being awaited.
        /// </summary>
        private void Restore(object? b, EventArgs _)
        {
            InvokeAsync(() =>
            {
                _valueRenderPending = true;
                _shouldRender = true;
                StateHasChanged();
            }).CatchAndLog();
        }

        private void HandleValueRendering()
        {
            if (!TryGetViewModel(out var model))
                return;

            // The first branch receives a stream factory for a stored image; the second branch
            // runs without a value and shows the placeholder icon.
            model.Value.Switch(
                RestoreImage,
                async () =>
                {
                    _shouldRender = true;
                    _hasImage = false;
                    await ImagePreviewService.SetImage(_cameraPreviewElementId, CameraPreviewIcon);
                    await InvokeAsync(StateHasChanged);
                });
        }

        /// <summary>
        /// Called through Switch, which takes no task, so the work is started here and its
        /// exceptions are caught and logged rather than returned to the caller.
        /// </summary>
        private void RestoreImage(Func<Task<Stream>> source)
        {
            RestoreImageCore(source).CatchAndLog();
        }

        private async Task RestoreImageCore(Func<Task<Stream>> source)
        {
            // The service receives a factory, so the stream is opened only when the service reads
            // it.
            await ImagePreviewService.ShowImage(_cameraPreviewElementId, async () => await source());
            _shouldRender = true;
            _hasImage = true;

            await InvokeAsync(StateHasChanged);
        }

        private void OpenCamera()
        {
            if (!TryGetViewModel(out var model))
                return;

            // The dialog gets this same view model as "ViewModel", so whatever it captures is
            // stored on this control's model.
            var dialogOptions = new DialogOptions { CloseButton = false, NoHeader = true };
            var parameters = new DialogParameters
            {
                { "ViewModel", model }
            };

            DialogService.ShowAsync<CameraDialog>(string.Empty, parameters, dialogOptions);
        }

        private void OnFileSelected(InputFileChangeEventArgs e)
        {
            if (!TryGetViewModel(out var model))
                return;

            // Only the file-name part of the browser-supplied name is kept, and the file is opened
            // only when the model calls the factory.
            FileInputData data = new()
            {
                FileName = Path.GetFileName(e.File.Name),
                FileExtension = Path.GetExtension(e.File.Name),
                FileDirectStream = new Func<Task<Stream>>(() => Task.FromResult(e.File.OpenReadStream(long.MaxValue))).ToSome()
            };

            model.Save(data);
        }

        private void CanvasPreviewClicked()
        {
            if (!TryGetViewModel(out var model))
                return;

            // With a value, clicking the preview edits it; without one, the click opens the file
            // picker, as Enter does.
            if (model.Value.IsSome())
                model.Edit();
            else
                Js.InvokeVoidAsync("onClickElement", [ _elementId]);
        }

        private void ClearImage() => TryGetViewModel()
            .IfSome(model => model.Clear());

        /// <summary>
        /// Detaches Restore so the model no longer calls into a disposed component.
        /// </summary>
        protected override ValueTask Dispose(CameraViewModel model)
        {
            model.OnValueUpdated -= Restore;
            return ValueTask.CompletedTask;
        }
    }
}
