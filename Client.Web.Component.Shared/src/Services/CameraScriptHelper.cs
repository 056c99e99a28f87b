/*
 * Drives a JavaScript webcam module from .NET. Each public call first awaits EnsureInit.
 * EnsureInit imports the module once and creates a DotNetObjectReference to this instance, then
 * the call invokes a named script function. The reference is passed to the functions that need to
 * call back. The script reports back through the JSInvokable methods, which replace Cameras or
 * raise the events. The element ids videoFeed and currentFrame are fixed strings shared with the
 * script. DisposeAsync releases the reference and the module.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Web.Component.Shared.Misc;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class CameraScriptHelper(IJSRuntime js) : IAsyncDisposable
{
    private readonly IJSRuntime _js = js;
    /// <summary>
    /// Both maybes stay empty until EnsureInit runs. Only _module decides IsInitialized.
    /// </summary>
    private IMaybe<DotNetObjectReference<CameraScriptHelper>> _currentRef = Actually.No<DotNetObjectReference<CameraScriptHelper>>();
    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>(); 

    public event EventHandler<string>? OnImageChanged;
    public event EventHandler? OnCameraEnabled;
    public event EventHandler? OnCameraPermissionDenied;
    public event EventHandler? OnNoCameraFound;
    public List<CameraInfo> Cameras { get; private set; } = [];
    private bool IsInitialized => _module.IsSome();

    /// <summary>
    /// _module is set before _currentRef. Both are filled in the same call once the import has
    /// completed.
    /// </summary>
    private async ValueTask EnsureInit()
    {
        if (IsInitialized)
            return;

        var module = await _js.ImportModule("./_content/Client.Web.Component.Shared/Webcam.js");
        _module = module;
        // This reference is what lets the script call ProcessImage, CameraEnabled, SetCameras and
        // CameraPermissionDenied on this instance.
        _currentRef = DotNetObjectReference.Create(this).ToSome();
    }

    public async ValueTask DeletePicture()
    {
        await EnsureInit();
        if (_module.TryGetValue(out var module))
        {
            await module.InvokeVoidAsync("deletePicture", "currentFrame");
        }
    }

    public async ValueTask DetectCameras()
    {
        await EnsureInit();
        if (_module.TryGetValue(out var module) && _currentRef.TryGetValue(out var reference))
        {
            await module.InvokeVoidAsync("populateCameras", reference);
        }
    }

    public async ValueTask StartVideo(string deviceId)
    {
        await EnsureInit();
        if (_module.TryGetValue(out var module) && _currentRef.TryGetValue(out var reference))
        {
            await module.InvokeVoidAsync("startVideo", "videoFeed", reference, deviceId);
        }
    }

    public async ValueTask StopVideo()
    {
        await EnsureInit();
        if (_module.TryGetValue(out var module))
        {
            await module.InvokeVoidAsync("stopVideo");
        }
    }

    /// <summary>
    /// Returns whatever string the script's getFrame yields. It returns an empty string only if the
    /// module or the reference is absent.
    /// </summary>
    public async ValueTask<string> CaptureFrame()
    {
        await EnsureInit();
        if (_module.TryGetValue(out var module) && _currentRef.TryGetValue(out var reference))
        {
            var image = await module.InvokeAsync<string>("getFrame", "videoFeed", "currentFrame", reference);
            return image;
        }

        return string.Empty;
    }

    /// <summary>
    /// Each maybe is emptied after its resource is released, so a second call releases nothing.
    /// Because IsInitialized becomes false, a later public call runs EnsureInit again and imports a
    /// fresh module.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_currentRef.TryGetValue(out var referrer))
        {
            referrer.Dispose();
            _currentRef = Actually.No<DotNetObjectReference<CameraScriptHelper>>();
        }

        if (_module.TryGetValue(out var module))
        {
            await module.DisposeAsync();
            _module = Actually.No<IJSObjectReference>();
        }

        GC.SuppressFinalize(this);
    }

    public class CameraInfo
    {
        public required string Id { get; set; }
        public required string Label { get; set; }
    }

    [JSInvokable]
    public void ProcessImage(string imageString)
    {
        OnImageChanged?.Invoke(this, imageString);
    }

    [JSInvokable]
    public void CameraEnabled()
    {
        OnCameraEnabled?.Invoke(this, EventArgs.Empty);
    }

    [JSInvokable]
    public void SetCameras(List<CameraInfo> cameras)
    {
        // The list is replaced as a whole rather than merged. Only an empty list raises
        // OnNoCameraFound, and a non-empty list raises no event.
        Cameras = cameras;

        if (Cameras.Count == 0)
        {
            OnNoCameraFound?.Invoke(this, EventArgs.Empty);
        }
    }

    [JSInvokable]
    public void CameraPermissionDenied()
    {
        OnCameraPermissionDenied?.Invoke(this, EventArgs.Empty);
    }
}
