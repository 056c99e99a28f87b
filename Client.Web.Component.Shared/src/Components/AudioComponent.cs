/*
 * Plays notification sounds in the browser for events from the injected sound service, and renders
 * no markup. It subscribes to the service's OnPlaySound event on initialization. After the first
 * render it imports PlaySound.js and registers the toast and error files under fixed keys, then
 * plays the matching key for each event. DisposeAsync removes the handler and releases the module.
 */
using Client.Web.Component.Shared.Composition;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;

namespace Client.Web.Component.Shared.Components;

using ElbeRix.Framework.Util;

public class AudioComponent : ComponentBase, IAsyncDisposable
{
    private const string ModulePath = "./_content/Client.Web.Component.Shared/PlaySound.js";
    private const string AssetBasePath = "./_content/Client.Web.Component.Shared/";

    /// <summary>
    /// Each key must match between the register calls and the playAudio call.
    /// </summary>
    private const string ToastKey = "toast";
    private const string ErrorKey = "error";

    [Inject]
    private IJSRuntime Js { get; set; } = null!;

    [Inject]
    private IViewInjector ViewInjector { get; set; } = null!;

    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    private IMaybe<SoundService> _soundService = Actually.No<SoundService>();

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }

    protected override void OnInitialized()
    {
        // The as cast yields null for any other service type, and then no handler is attached
        // below.
        _soundService = (ViewInjector.GetSoundService() as SoundService).ToMaybe();

        _soundService.IfSome(s => s.OnPlaySound += PlayAudioSource);

        base.OnInitialized();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _module = await Js.ImportModule(ModulePath);

            if (_module.TryGetValue(out var module))
            {
                await module.InvokeVoidAsync("register", ToastKey, $"{AssetBasePath}toast.mp3");
                await module.InvokeVoidAsync("register", ErrorKey, $"{AssetBasePath}error.wav");
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private void PlayAudioSource(object? sender, PlaySoundEventArgs e)
    {
        // InvokeAsync runs the playback on the component's dispatcher, because the event may
        // arrive from outside it; the handler does not await the result.
        InvokeAsync(() => PlayAudio(e)).CatchAndLog();
    }

    private async Task PlayAudio(PlaySoundEventArgs e)
    {
        var audioKey = e.PlaySound switch
        {
            ElbeRix.Flow.Client.Presenter.Shared.SoundService.Sound.Toast => ToastKey,
            ElbeRix.Flow.Client.Presenter.Shared.SoundService.Sound.Error => ErrorKey,
            _ => null
        };

        // Sound values other than Toast and Error play nothing.
        if (audioKey is null)
            return;

        // A sound raised before the module has loaded is dropped.
        if (_module.TryGetValue(out var module))
        {
            await module.InvokeVoidAsync("playAudio", audioKey);
        }
    }

    public async ValueTask DisposeAsync()
    {
        _soundService.IfSome(s => s.OnPlaySound -= PlayAudioSource);

        if (_module.TryGetValue(out var jsModule))
        {
            await jsModule.DisposeAsync();
            _module = Actually.No<IJSObjectReference>();
        }
    }
}
