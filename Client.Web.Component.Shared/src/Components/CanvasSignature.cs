/*
 * Hosts a signature pad on a fixed-size canvas drawn by the Signature.js module, and reports the
 * pad's image to the parent through OnCanvasChanged. After the first render the module is imported
 * and given a .NET reference, so the script can call SignatureDataChangedAsync whenever the
 * drawing changes. That method reads the image back with getUrl and forwards it. A value supplied
 * earlier through RestoreSignatureCanvasFromStreamAsync is kept in _url and pushed to the pad once
 * the module is ready.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Components;

public class CanvasSignature : ComponentBase, IAsyncDisposable
{
    [Parameter]
    public EventCallback<string> OnCanvasChanged { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    /// <summary>
    /// A new GUID per instance keeps the canvas id unique when several pads share one page.
    /// </summary>
    private readonly string _id = Guid.NewGuid().ToString();
    private ElementReference _canvas;

    private IMaybe<IJSObjectReference> _module = new None<IJSObjectReference>();
    private DotNetObjectReference<CanvasSignature>? _dotnetObjectRef;

    private string _url = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", "height: 204px; width: 688px;");

        __builder.OpenElement(2, "canvas");
        __builder.AddAttribute(3, "id", _id);
        __builder.AddAttribute(4, "class", "signatureBackground");
        __builder.AddElementReferenceCapture(5, __value => { _canvas = __value; });
        
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _dotnetObjectRef = DotNetObjectReference.Create(this);

            _module = await JsRuntime.ImportModule("./_content/Client.Web.Component.Shared/Signature.js");

            if (_module.TryGetValue(out var module))
            {
                // addPad receives both the .NET reference and the canvas element; the reference
                // stays alive until DisposeAsync releases it.
                await module.InvokeVoidAsync("addPad", _dotnetObjectRef, _canvas);

                // Check for initial value
                if (!string.IsNullOrEmpty(_url))
                {
                    SetImage(_url);
                }
            }
        }
    }

    private void SetImage(string url)
    {
        _module.IfSome(x => x.InvokeVoidAsync("updatePadImage", _canvas, url));
    }

    public void ClearImage()
    {
        _module.IfSome(x => x.InvokeVoidAsync("clearPad", _canvas));
        _url = string.Empty;
        OnCanvasChanged.InvokeAsync(_url);
    }

    public async void RestoreSignatureCanvasFromStreamAsync(Func<Task<Stream>> source)
    {
        await using var stream = await source();
        // The whole stream is read into memory, so its Length must be known. The bytes become a
        // plain Base64 string, and no data URL prefix is added here.
        var bytes = new BinaryReader(stream).ReadBytes((int)stream.Length);

        _url = Convert.ToBase64String(bytes);
        SetImage(_url);
    }

    [JSInvokable]
    public async Task SignatureDataChangedAsync()
    {
        if (!_module.TryGetValue(out var module))
        {
            return;
        }

        var url = await module.InvokeAsync<string>("getUrl", _canvas);

        try
        {
            _url = url;
        }
        catch (Exception)
        {
            _url = string.Empty;
        }

        await OnCanvasChanged.InvokeAsync(_url);
    }

    public async ValueTask DisposeAsync()
    {
        if (_module.TryGetValue(out var module))
        {
            // The pad is released through the module first, because disposePad needs the module
            // before the module itself is disposed.
            await module.InvokeVoidAsync("disposePad", _canvas);
            await module.DisposeAsync();
            _module = new None<IJSObjectReference>();
        }

        _dotnetObjectRef?.Dispose();
    }
}
