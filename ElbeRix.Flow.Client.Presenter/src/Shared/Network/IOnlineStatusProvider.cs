namespace ElbeRix.Flow.Client.Presenter.Shared.Network;

/// <summary>
/// Whether the device is online, and each change of it.
/// </summary>
public interface IOnlineStatusProvider
{
    event EventHandler<bool>? OnlineChanged;
}
