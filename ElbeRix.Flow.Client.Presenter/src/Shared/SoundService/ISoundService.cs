namespace ElbeRix.Flow.Client.Presenter.Shared.SoundService;

public enum Sound
{
    Toast,
    Warning,
    Error
}

/// <summary>
/// Plays the client's sounds and vibrates the device.
/// </summary>
public interface ISoundService
{
    ValueTask PlaySound(Sound sound);
    void Vibrate();
}
