/*
 * Shows a full-screen signature pad for one signature instance and hands the drawing to a view
 * model built from that instance's presenter. The pad is either a Skia canvas, used when the JS
 * runtime is in-process, or an HTML canvas that reports its content as a data URL. The view
 * model's OnStarted, OnClear and OnClose events drive restoring, clearing and closing. First
 * render hides the page scrollbars, redraws any stored value and starts listening for keys;
 * disposal undoes each of these.
 */
using MudBlazor;
namespace Client.Web.Component.Shared.Pages.Dialogs;

using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Client.ViewModels.Controls;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Framework.Util;

public partial class SignatureDialog : ComponentBase, IAsyncDisposable, IKeyListener
{
    /// <summary>
    /// Stays null when no presenter exists for InstanceId, which leaves the dialog busy and skips
    /// the first-render setup.
    /// </summary>
    private SignatureFullscreenViewModel? _vm;
    private Guid? _connectionId;
    private string? _savedUrl;
    /// <summary>
    /// True once the user has drawn; decides whether closing saves the drawing or just closes.
    /// </summary>
    private bool _edited = false;

    [CascadingParameter]
    private MudBlazor.IMudDialogInstance MudDialog { get; set; }

    [Parameter, EditorRequired]
    public SignatureInstanceId InstanceId { get; set; }

    [Inject]
    private SingleTranslationResolver<ISignatureStrings> SignatureStrings { get; set; }

    [Inject]
    private KeyEventService KeyEventService { get; set; }

    [Inject]
    private IDialogService DialogService { get; set; }

    [Inject]
    private IJSRuntime Js { get; set; }

    [Inject]
    private IViewInjector ViewInjector { get; set; }

    [Inject]
    private ScrollLockService ScrollLock { get; set; }

    public CanvasSignature CanvasSignature { get; set; }

    public SkiaSignature SkiaSignature { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (ViewInjector.GetSignaturePresenter(InstanceId).TryGetValue(out var presenter))
        {
            _vm = new SignatureFullscreenViewModel(presenter);
            _vm.OnStarted += Restore;
            _vm.OnClear += Clear;
            _vm.OnClose += Close;
        }
    }

    /// <summary>
    /// A dialog without a view model counts as busy, so busy-gated UI stays disabled.
    /// </summary>
    private bool IsBusy => _vm is null || _vm.IsBusy;

    private string SignatureDialogIcon()
    {
        // Returns one of two fixed SVG path strings, chosen by whether the signature has been
        // edited.
        if (_edited)
        {
            return "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm2 16H5V5h11.17L19 7.83V19zm-7-7c-1.66 0-3 1.34-3 3s1.34 3 3 3 3-1.34 3-3-1.34-3-3-3zM6 6h9v4H6z\"/>";
        }
        else
        {
            return "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12 19 6.41z\"/>";
        }
    }

    private void CloseSignature()
    {
        // An edited signature is saved but not closed here; the dialog closes later through Close,
        // which is wired to the view model's OnClose.
        if (_edited)
        {
            // The in-process runtime pairs with the Skia pad, which supplies the stream itself;
            // the other pad is read from the last data URL. If that URL is null, nothing is saved.
            if (Js is IJSInProcessRuntime)
            {
                _vm?.Save(SkiaSignature.GetCanvasAsStream);
            }
            else if (_savedUrl != null)
            {
                _vm?.Save(() => ConvertUrlFromBase64(_savedUrl));
            }
        }
        else
        {
            MudDialog.Close();
        }
    }

    private void Close(object? b, EventArgs args)
    {
        // The view model raises this event outside the renderer's context, so the work is
        // marshalled with InvokeAsync.
        InvokeAsync(() =>
        {
            _edited = false;
            MudDialog.Close();
        }).CatchAndLog();
    }

    void Clear(object? b, EventArgs args)
    {
        InvokeAsync(ClearSignature).CatchAndLog();
    }

    void ClearSignature()
    {
        if (Js is IJSInProcessRuntime)
        {
            SkiaSignature?.ClearCanvas();
        }
        else
        {
            CanvasSignature?.ClearImage();
        }

        // Resetting the flag makes a following close skip saving.
        _edited = false;
        StateHasChanged();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Child component references exist only after rendering, so restoring the stored signature
        // has to wait for the first render.
        if (firstRender && _vm is not null)
        {
            await ScrollLock.SetScrollbarVisibility(false, ScrollLockElement.Html);
            await ScrollLock.SetScrollbarVisibility(false, ScrollLockElement.Body);

            if (_vm.Value.TryGetValue(out var value))
            {
                if (CanvasSignature is not null)
                {
                    CanvasSignature.RestoreSignatureCanvasFromStreamAsync(value);
                }
                else
                {
                    await SkiaSignature.RestoreSignatureFromStreamAsync(value);
                }
            }

            _connectionId = KeyEventService.Connect(this, KeyCodes.KeyDown);
        }
    }

    public ValueTask<bool> OnKeyDown(KeyboardEventArgs args, int id = -1)
    {
        // Held-down keys are ignored, so only the first Escape press acts. Every path reports the
        // key as handled.
        if (args.Repeat)
        {
            return new ValueTask<bool>(result: true);
        }

        if (args.Key == "Escape")
        {
            // Escape closes without saving, whatever has been drawn.
            MudDialog.Close();
            StateHasChanged();
        }

        return new ValueTask<bool>(result: true);
    }

    void Restore(object? b, EventArgs _)
    {
        InvokeAsync(RestoreSignature).CatchAndLog();
    }

    async Task RestoreSignature()
    {
        if (_vm is null)
        {
            return;
        }

        if (!_vm.Value.TryGetValue(out var value))
        {
            return;
        }

        // The pad is chosen by runtime type, as in CloseSignature, and a pad that is not yet
        // rendered is skipped.
        if (Js is IJSInProcessRuntime)
        {
            if (SkiaSignature is not null)
            {
                await SkiaSignature.RestoreSignatureFromStreamAsync(value);
            }
        }
        else
        {
            CanvasSignature?.RestoreSignatureCanvasFromStreamAsync(value);
        }
    }

    public async ValueTask DisposeAsync()
    {
        if (_connectionId.HasValue)
        {
            KeyEventService.Disconnect(_connectionId.Value);
        }

        // Unsubscribing stops the view model from calling into a disposed component.
        if (_vm is not null)
        {
            _vm.OnClear -= Clear;
            _vm.OnClose -= Close;
            _vm.OnStarted -= Restore;
        }

        // Scrollbars are shown again even when first-render setup never ran.
        await ScrollLock.SetScrollbarVisibility(show: true, ScrollLockElement.Html);
        await ScrollLock.SetScrollbarVisibility(show: true, ScrollLockElement.Body);
    }

    private Stream ConvertUrlFromBase64(string url)
    {
        // For "data:image/png;base64,AAAA", the type group takes "png;base64" and the data group
        // takes "AAAA", everything after the first comma.
        var match = Regex.Match(url, "data:image/(?<type>.+?),(?<data>.+)");
        var base64Data = match.Groups["data"].Value;
        var binData = Convert.FromBase64String(base64Data);
        // The position is reset so the consumer reads from the first byte.
        return new MemoryStream(binData) { Position = 0 };
    }

    private void OnCanvasChanged(string s)
    {
        // An empty or null data URL means the canvas is blank, so it counts as unedited.
        _edited = !string.IsNullOrEmpty(s);
        _savedUrl = s;
    }

    private void OnEdit()
    {
        _edited = true;
    }

    private void ClearRequest()
    {
        // Only asks the view model; the canvas itself is cleared when the view model raises
        // OnClear.
        _vm?.ClearRequest();
    }
}
