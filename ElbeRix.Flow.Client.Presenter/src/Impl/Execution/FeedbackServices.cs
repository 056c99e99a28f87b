using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Flow.Client.Presenter.Shared.Feedback;
using ElbeRix.Flow.Client.Presenter.Shared.SoundService;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// Tells the user of a failure: the error sound and a vibration, each as the settings allow.
/// </summary>
public sealed class SoundAndVibrationErrorFeedbackService(ISoundService soundService, ISettings settings) : IFeedbackService
{
    public async ValueTask Notify()
    {
        if (settings.ErrorVibrate)
            soundService.Vibrate();
        if (settings.ErrorSound)
            await soundService.PlaySound(Sound.Error);
    }
}

/// <summary>
/// Tells the user of a notice such as a checkpoint with the toast sound, if the settings allow it.
/// </summary>
public sealed class ToastFeedbackService(ISoundService soundService, ISettings settings) : IFeedbackService
{
    public async ValueTask Notify()
    {
        if (settings.CheckpointSound)
            await soundService.PlaySound(Sound.Toast);
    }
}
