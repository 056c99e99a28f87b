/*
 * Turns sound requests into an event: PlaySound raises OnPlaySound with the requested Sound
 * wrapped in PlaySoundEventArgs, so subscribers do the actual playback, while Vibrate only calls
 * Fun.Nop.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;
using ElbeRix.Framework.Util;
using System;
using System.Threading.Tasks;


namespace Client.Web.Component.Shared.Services
{
    public class SoundService : ElbeRix.Flow.Client.Presenter.Shared.SoundService.ISoundService
    {
        public event EventHandler<PlaySoundEventArgs>? OnPlaySound;

        public async ValueTask PlaySound(Sound sound)
        {
            // With no subscriber attached, the null-conditional skips the call and the sound is
            // dropped without error.
            OnPlaySound?.Invoke(this, new PlaySoundEventArgs(sound));

            // Awaiting an already completed task means the method finishes synchronously.
            await ValueTask.CompletedTask;
        }
                
        public void Vibrate()
        {
            Fun.Nop();
        }
    }
    
    public class PlaySoundEventArgs : EventArgs
    {
        public Sound PlaySound { get; }

        public PlaySoundEventArgs(Sound playSound)
        {
            PlaySound = playSound;
        }
    }
}
