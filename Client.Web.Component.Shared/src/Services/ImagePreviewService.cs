/*
 * Shows images in page elements through a JavaScript module that Setup imports once. Until Setup
 * has run, the stream methods return false and SetImage does nothing. ShowImageTask and ShowImage
 * get a stream from a caller's delegate and pass it through SetImageStream to the module's
 * setImage function. SetImage passes a source string to setImageSrc instead. Failures are logged
 * as warnings, not thrown.
 */
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Misc;

namespace Client.Web.Component.Shared.Services;

public class ImagePreviewService
{
    private readonly IJSRuntime _jSRuntime;
    private readonly ILogger<ImagePreviewService> _logger;

    private IMaybe<IJSObjectReference> _imageSetModel = Actually.No<IJSObjectReference>();
    private const string JsModulePath = "./_content/Client.Web.Component.Shared/ShowImage.js";

    public ImagePreviewService(IJSRuntime jSRuntime, ILogger<ImagePreviewService> logger)
    {
        _jSRuntime = jSRuntime;
        _logger = logger;
    }

    public async Task Setup()
    {
        // Returns early once a module is held, so later calls do not import it again.
        if (_imageSetModel.IsSome()) return;

        var model = await _jSRuntime.ImportModule(JsModulePath);
        _imageSetModel = model;
    }

    public async Task<bool> ShowImageTask(string elementId, Func<Task<Stream>> getImageToDisplay)
    {
        try
        {
            var stream = await getImageToDisplay();
            // Disposes the stream on every exit path, including when SetImageStream throws.
            await using var _ = stream;

            return await SetImageStream(elementId, stream);
        }
        catch (Exception ex)
        {
            // Catches exceptions from the delegate or the JavaScript call, so callers only ever
            // see false.
            _logger.LogWarning(ex, "Failed to show image for element '{ElementId}'.", elementId);
            return false;
        }
    }

    public async Task<bool> ShowImage(string elementId, Func<ValueTask<Stream>> getImageToDisplay)
    {
        try
        {
            var stream = await getImageToDisplay();
            await using var _ = stream;

            return await SetImageStream(elementId, stream);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to show image for element '{ElementId}'.", elementId);
            return false;
        }
    }

    public async Task SetImage(string elementId, string src)
    {
        // Returns silently when Setup has not run or elementId is null or empty.
        if (!_imageSetModel.TryGetValue(out var module) || string.IsNullOrEmpty(elementId))
            return;

        try
        {
            await module.InvokeVoidAsync("setImageSrc", elementId, src);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to set image source for element '{ElementId}'.", elementId);
        }
    }

    private async Task<bool> SetImageStream(string elementId, Stream stream)
    {
        if (!_imageSetModel.TryGetValue(out var module))
            return false;

        // With leaveOpen false, the reference owns the stream and closes it when it is disposed.
        using var dotnetImageStream = new DotNetStreamReference(stream, leaveOpen: false);
        var result = await module.InvokeAsync<bool>("setImage", elementId, dotnetImageStream);

        // A false from setImage is only logged; the caller receives the same false.
        if (!result)
            _logger.LogWarning("Image could not be rendered for element '{ElementId}'.", elementId);

        return result;
    }
}
